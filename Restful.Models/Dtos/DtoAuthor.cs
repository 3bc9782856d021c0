using System.Collections.Generic;
using System.Linq;

namespace Restful.Models.Dtos
{
	public class DtoAuthor
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public List<DtoBook> Books { get; set; }

		public override string ToString()
		{
			var books = Books ?? new List<DtoBook>();
			return string.Format("Author {0} {1} [{2}]", Id, Name, string.Join("; ", books.Select(b => b.ToString())));
		}
	}
}
