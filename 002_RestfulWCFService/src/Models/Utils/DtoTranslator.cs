/*
 * Copies Author and Book entities into transfer objects; an author whose Books is null gets an
 * empty list, not null.
 */
using System.Linq;
using Restful.Entities;
using Restful.Models.Dtos;

namespace Models.Utils
{
	public static class DtoTranslator
	{
		public static DtoAuthor TranslateToDtoAuthor(Author author)
		{
			return new DtoAuthor
			{
				Id = author.Id,
				Name = author.Name,
				Books = (author.Books ?? Enumerable.Empty<Book>()).Select(TranslateToDtoBook).ToList()
			};
		}

		public static DtoBook TranslateToDtoBook(Book book)
		{
			return new DtoBook { Id = book.Id, Title = book.Title, AuthorId = book.AuthorId };
		}
	}
}
