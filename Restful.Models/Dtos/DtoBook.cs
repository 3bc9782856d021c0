/*
 * Book transfer object; ToString reads like "Book 5 T by author 3".
 */
namespace Restful.Models.Dtos
{
	public class DtoBook
	{
		public int Id { get; set; }

		public string Title { get; set; }

		public int AuthorId { get; set; }

		public override string ToString()
		{
			return string.Format("Book {0} {1} by author {2}", Id, Title, AuthorId);
		}
	}
}
