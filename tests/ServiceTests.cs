/*
 * End-to-end tests against the service the fixture starts: they post authors and books in XML or
 * JSON, read the listings back, and check $top, error statuses and the lines appended to the
 * service log. One test runs the console client and checks its printed output, and one calls the
 * MefConfiguration directly, without HTTP, to see that a released instance can be collected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Restful.Models.Dtos;
using Restful.WCFService.Mef;
using Xunit;
using static Restful.Tests.ServiceFixture;

namespace Restful.Tests
{
	public class ServiceTests : IClassFixture<ServiceFixture>
	{
		static readonly string LogPath = Path.Combine(Root, "002_RestfulWCFService/src/App_Data/service.log");

		/// <summary>
		/// Uses the blocking Send and asks for XML by Accept unless told otherwise; the caller
		/// reads the status or the body.
		/// </summary>
		static HttpResponseMessage Post(string operation, HttpContent content, string accept = "application/xml")
		{
			var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + operation) { Content = content };
			request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
			return new HttpClient().Send(request);
		}

		static DtoAuthor AddAuthor(string mediaType = "application/xml")
		{
			// A Guid name keeps each author apart from other tests' rows; the response is read in
			// the format its content type names, which the Accept header chose.
			var author = new DtoAuthor { Name = Guid.NewGuid().ToString() };
			return Post("AddAuthor", new ObjectContent<DtoAuthor>(author, mediaType), mediaType).Content.ReadAs<DtoAuthor>();
		}

		static HttpResponseMessage AddBook(int authorId)
		{
			// The reply holds an echoed book only on success, so callers that test failures read
			// just the status.
			return Post("AddBook", new ObjectContent<DtoBook>(new DtoBook { Title = "T", AuthorId = authorId }, "application/xml"));
		}

		static List<T> Get<T>(string query)
		{
			// No Accept header is sent, so the service answers in XML.
			return new HttpClient().Get(BaseUrl + query).Content.ReadAs<List<T>>();
		}

		// What the service logs while action runs.
		static string LogOf(Action action)
		{
			// The length before the action marks where its lines begin, so the log file must
			// already exist; FileShare.ReadWrite lets the read succeed while the file is open for
			// writing elsewhere.
			var start = new FileInfo(LogPath).Length;
			action();
			using (var log = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				log.Position = start;
				return new StreamReader(log).ReadToEnd();
			}
		}

		[Fact]
		public void AddAuthorStoresAndEchoesItInXmlOrJson()
		{
			// Each format must yield a fresh positive id, and the same id and name must appear in
			// the Authors listing.
			foreach (var mediaType in new[] { "application/xml", "application/json" })
			{
				var saved = AddAuthor(mediaType);
				Assert.True(saved.Id > 0);
				Assert.Contains(Get<DtoAuthor>("Authors"), a => a.Id == saved.Id && a.Name == saved.Name);
			}
		}

		[Fact]
		public void AddBookIsListedUnderItsAuthor()
		{
			var author = AddAuthor();
			var book = AddBook(author.Id).Content.ReadAs<DtoBook>();
			Assert.True(book.Id > 0);
			// A new author has exactly one book, so Single on the author and on its Books proves
			// the book is nested under it.
			var listed = Get<DtoAuthor>("Authors").Single(a => a.Id == author.Id);
			Assert.Equal(book.Id, listed.Books.Single().Id);
		}

		[Fact]
		public void BooksListsEveryBook()
		{
			var book = AddBook(AddAuthor().Id).Content.ReadAs<DtoBook>();
			Assert.Contains(Get<DtoBook>("Books"), b => b.Id == book.Id && b.Title == "T");
		}

		[Fact]
		public void TopLimitsEitherListing()
		{
			// Two adds ensure at least two authors and two books exist, so each $top must cut its
			// listing to exactly that count.
			AddBook(AddAuthor().Id);
			AddBook(AddAuthor().Id);
			Assert.Single(Get<DtoAuthor>("Authors?$top=1"));
			Assert.Equal(2, Get<DtoBook>("Books?$top=2").Count);
		}

		[Fact]
		public void EmptyOrUnreadableBodyIsBadRequestAndLogged()
		{
			var log = LogOf(() =>
			{
				// An empty body and truncated XML both fail to deserialize, so the operation gets
				// a null argument; the service must answer 400 and log which parameter was null.
				Assert.Equal(HttpStatusCode.BadRequest, Post("AddAuthor", new StringContent("")).StatusCode);
				Assert.Equal(HttpStatusCode.BadRequest, Post("AddBook", new StringContent("<Dto", Encoding.UTF8, "application/xml")).StatusCode);
			});
			Assert.Contains("ERROR author parameter is null", log);
			Assert.Contains("ERROR book parameter is null", log);
		}

		[Fact]
		public void BookNamingNoAuthorIsRefused()
		{
			// Relies on no author having id int.MaxValue: the insert must fail with 500 and leave
			// no such book listed.
			Assert.Equal(HttpStatusCode.InternalServerError, AddBook(int.MaxValue).StatusCode);
			Assert.DoesNotContain(Get<DtoBook>("Books"), b => b.AuthorId == int.MaxValue);
		}

		[Fact]
		public void UnknownOperationIsNotFound()
		{
			Assert.Equal(HttpStatusCode.NotFound, new HttpClient().Get(BaseUrl + "Publishers").StatusCode);
		}

		[Fact]
		public void EachCallLogsItsInfoLine()
		{
			var log = LogOf(() =>
			{
				Get<DtoAuthor>("Authors");
				Get<DtoBook>("Books");
				AddBook(AddAuthor().Id);
			});
			// The two spaces after INFO are part of each expected line, so a change in the log
			// layout breaks these matches.
			Assert.Contains("INFO  Calling IQueryable<DtoAuthor> GetAuthors()", log);
			Assert.Contains("INFO  Calling IQueryable<DtoBook> GetBooks()", log);
			Assert.Contains("INFO  Restful.Models.Author AddAuthor(DtoAuthor dtoAuthor)", log);
			Assert.Contains("INFO  Restful.Models.Book AddBook(DtoBook dtoBook)", log);
		}

		/// <summary>
		/// A MEF export with an empty Dispose, just enough for the container to create and release
		/// it.
		/// </summary>
		[Export]
		public class Resource : IDisposable
		{
			public void Dispose()
			{
			}
		}

		/// <summary>
		/// NoInlining keeps the resource's only strong reference inside this frame, so after return
		/// just the weak reference remains.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static WeakReference CreateAndRelease(MefConfiguration configuration)
		{
			var resource = configuration.CreateInstance(typeof(Resource), null, null);
			configuration.ReleaseInstance(null, resource);
			return new WeakReference(resource);
		}

		[Fact]
		public void ReleasedResourceIsNoLongerHeld()
		{
			var container = new CompositionContainer(new TypeCatalog(typeof(Resource)));
			var released = CreateAndRelease(new MefConfiguration(container));
			// Two collections around the finalizer wait must reclaim the resource, proving release
			// left no reference; KeepAlive holds the container to the end, so its own collection
			// can't make the test pass.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Assert.False(released.IsAlive);
			GC.KeepAlive(container);
		}

		[Fact]
		public void TestPageListsTheOperations()
		{
			var page = new HttpClient().Get(BaseUrl + "test").Content.ReadAsStringAsync().Result;
			Assert.Contains("<li>GET Authors</li>", page);
			Assert.Contains("<li>POST AddBook</li>", page);
			Assert.Contains("<form", page);
		}

		[Fact]
		public void ClientPrintsWhatItMadeAndRead()
		{
			// Runs the built client under mono with its input closed, so any read of standard
			// input sees end of stream, and captures all it prints.
			var exe = Path.Combine(Root, "001_RestfulClient/src/bin/Debug/net48/Restful.Client.exe");
			var client = Process.Start(new ProcessStartInfo("mono", exe) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			client.StandardInput.Close();
			var output = client.StandardOutput.ReadToEnd();
			client.WaitForExit();
			// Each line is request path, colon, then the result's ToString; a new author shows a
			// positive id, its name and empty brackets.
			var added = Regex.Match(output, @"/AddAuthor:Author ([1-9]\d*) (.+) \[\]");
			Assert.True(added.Success, output);
			Assert.Contains("/Authors:Author " + added.Groups[1].Value + " " + added.Groups[2].Value + " [", output);
			// The first id from the $top=1 listing is the author the printed AddBook result must
			// name, with a title of Title and one digit.
			var first = Regex.Match(output, @"/Authors\?\$top=1:Author (\d+) ");
			Assert.Matches(@"/AddBook:Book [1-9]\d* Title\d by author " + first.Groups[1].Value + @"\s", output);
			Assert.Matches(@"/Books\?\$top=1:Book \d+ ", output);
		}
	}
}
