/*
 * Book entity: key, title and the key of its author.
 */
namespace Restful.Entities
{
	public class Book
	{
		public int Id { get; set; }

		public string Title { get; set; }

		public int AuthorId { get; set; }
	}
}
