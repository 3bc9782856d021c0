/*
 * Author transfer object; ToString gives id, name and semicolon-joined books, empty brackets when
 * Books is null.
 */
using System.Collections.Generic;

namespace Restful.Models.Dtos
{
	public class DtoAuthor
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public List<DtoBook> Books { get; set; }

		public override string ToString()
		{
			return string.Format("Author {0} {1} [{2}]", Id, Name, string.Join("; ", Books ?? new List<DtoBook>()));
		}
	}
}
