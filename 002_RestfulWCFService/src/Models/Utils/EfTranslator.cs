/*
 * Copies transfer objects back into new entities; the author's Books are not copied, leaving the
 * entity's list null.
 */
using Restful.Entities;
using Restful.Models.Dtos;

namespace Models.Utils
{
	public static class EfTranslator
	{
		public static Author TranslateToEfAuthor(DtoAuthor dtoAuthor)
		{
			return new Author { Id = dtoAuthor.Id, Name = dtoAuthor.Name };
		}

		public static Book TranslateToEfBook(DtoBook dtoBook)
		{
			return new Book { Id = dtoBook.Id, Title = dtoBook.Title, AuthorId = dtoBook.AuthorId };
		}
	}
}
