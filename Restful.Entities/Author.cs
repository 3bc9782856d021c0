/*
 * Author entity: key, name, and a list of its books.
 */
using System.Collections.Generic;

namespace Restful.Entities
{
	public class Author
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public List<Book> Books { get; set; }
	}
}
