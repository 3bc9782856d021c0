/*
 * Serves authors and books over HTTP. Two GET operations read every row and return them as DTOs.
 * Two POST operations turn a DTO into an entity, commit it and return the DTO with its Id. MEF
 * injects the unit of work, both repositories and the logger. Each operation enrols the repository
 * it uses in that unit of work before using it, and the unit of work is disposed when the host
 * releases the instance.
 */
using System;
using System.Linq;
using System.Net;
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.ServiceModel.Web;
using Microsoft.ApplicationServer.Http.Dispatcher;
using Restful.Entities;
using Restful.Models;
using Restful.Models.Dtos;
using Restful.WCFService.Services.Contracts;
using global::Models.Utils;

namespace Restful.WCFService.WebApi
{
	/// <summary>
	/// [Export] registers the class under its own type, which is the contract that
	/// MefConfiguration.CreateInstance looks up.
	/// </summary>
	[Export]
	[ServiceContract]
	public class EFResource : IDisposable
	{
		private IUnitOfWork unitOfWork;
		private IRepository<Author> authorsRep;
		private IRepository<Book> booksRep;
		private ILoggerService loggerService;

		[ImportingConstructor]
		public EFResource(IUnitOfWork unitOfWork, IRepository<Author> authorsRep, IRepository<Book> booksRep, ILoggerService loggerService)
		{
			this.unitOfWork = unitOfWork;
			this.authorsRep = authorsRep;
			this.booksRep = booksRep;
			this.loggerService = loggerService;
		}

		[WebGet(UriTemplate = "Authors")]
		public IQueryable<DtoAuthor> GetAuthors()
		{
			loggerService.Info("Calling IQueryable<DtoAuthor> GetAuthors()");
			authorsRep.EnrolInUnitOfWork(unitOfWork);
			// ToList runs the query here, so the translation works on entities that are already
			// loaded.
			var allAuthors = authorsRep.FindAll("Books").ToList();
			// The result is an in-memory list wrapped as IQueryable, so it does not depend on the
			// unit of work that Dispose releases.
			var dtoAuthors = allAuthors.Select(a => DtoTranslator.TranslateToDtoAuthor(a)).ToList().AsQueryable();
			return dtoAuthors;
		}

		[WebGet(UriTemplate = "Books")]
		public IQueryable<DtoBook> GetBooks()
		{
			loggerService.Info("Calling IQueryable<DtoBook> GetBooks()");
			booksRep.EnrolInUnitOfWork(unitOfWork);
			var allBooks = booksRep.FindAll().ToList();
			var dtoBooks = allBooks.Select(b => DtoTranslator.TranslateToDtoBook(b)).ToList().AsQueryable();
			return dtoBooks;
		}

		[WebInvoke(UriTemplate = "AddAuthor", Method = "POST")]
		public DtoAuthor AddAuthor(DtoAuthor dtoAuthor)
		{
			loggerService.Info("Restful.Models.Author AddAuthor(DtoAuthor dtoAuthor)");
			// A missing body is logged and answered with 400 before any repository work.
			if (dtoAuthor == null)
			{
				loggerService.Error("author parameter is null");
				throw new HttpResponseException(HttpStatusCode.BadRequest);
			}
			authorsRep.EnrolInUnitOfWork(unitOfWork);
			var efAuthor = EfTranslator.TranslateToEfAuthor(dtoAuthor);
			authorsRep.Add(efAuthor);
			unitOfWork.Commit();
			// The Id is copied onto the caller's DTO only after Commit, so the returned DTO
			// carries the key the saved entity holds.
			dtoAuthor.Id = efAuthor.Id;
			return dtoAuthor;
		}

		[WebInvoke(UriTemplate = "AddBook", Method = "POST")]
		public DtoBook AddBook(DtoBook dtoBook)
		{
			loggerService.Info("Restful.Models.Book AddBook(DtoBook dtoBook)");
			if (dtoBook == null)
			{
				loggerService.Error("book parameter is null");
				throw new HttpResponseException(HttpStatusCode.BadRequest);
			}

			booksRep.EnrolInUnitOfWork(unitOfWork);
			var efBook = EfTranslator.TranslateToEfBook(dtoBook);

			booksRep.Add(efBook);
			unitOfWork.Commit();
			dtoBook.Id = efBook.Id;
			return dtoBook;
		}

		/// <summary>
		/// MefConfiguration.ReleaseInstance calls this method, which disposes the injected unit of
		/// work; the repositories and logger are left alone.
		/// </summary>
		public void Dispose()
		{
			unitOfWork.Dispose();
		}
	}
}
