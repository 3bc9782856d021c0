/*
 * Runs a console demo against a REST service at a fixed localhost base URL, exchanging author and
 * book DTOs as XML. SimpleSimulation posts a random author, lists all authors, fetches the first
 * one, adds a random book to it and fetches the first book, logging each result with the URI that
 * produced it. Every request goes through a fresh HttpClient from GetClient, and the previous
 * client is disposed before a new one is created.
 */
using Restful.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Restful.Models.Dtos;

namespace Restful.Client {
    class Program {
        /// <summary>
        /// Selects which Accept media type GetClient puts in the default headers; this simulation
        /// only ever passes Xml.
        /// </summary>
        private enum MimeFormat { JSON, Xml }

        /// <summary>
        /// rand.Next(Length) picks an index from 0 to 5, so any of the six names can be sent as the
        /// new author's Name.
        /// </summary>
        string[] randomAuthors = new string[] {
            "Jonnie Random", "Philip Morose", "Damien Olive",
            "Santana Miles", "Mike Hunt", "Missy Elliot"
        };

        string[] randomBooks = new string[] {
            "Title1", "Title2", "Title3",
            "Title4", "Title5", "Title6"
        };

        /// <summary>
        /// The one Random instance is shared by the author and book picks.
        /// </summary>
        Random rand = new Random();

        public Program() {

        }

        /// <summary>
        /// The steps run in a fixed order because the book request needs the Id of an author read
        /// back in an earlier step.
        /// </summary>
        public void SimpleSimulation() {
            var baseUrl = "http://localhost:8300/ef";
            var client = GetClient(MimeFormat.Xml);
            var serviceUri = "";

            // POST a new author to the server
            var newAuthor = new DtoAuthor() {
                Name = randomAuthors[rand.Next(randomAuthors.Length)]
            };

            serviceUri = string.Format("{0}/AddAuthor", baseUrl);
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(serviceUri));
            // ObjectContent serializes newAuthor with the formatter for the given media type, so
            // the body goes out as XML.
            request.Content = new ObjectContent<DtoAuthor>(newAuthor, "application/xml");
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            var response = client.Send(request);

            // The logged author is the one deserialized from the response body, not the local
            // newAuthor object.
            var savedAuthor = response.Content.ReadAs<DtoAuthor>();
            LogAuthor(serviceUri, savedAuthor);

            // Create a new client. Using the same client is problematic because
            // we are switching the Accept header and the HttpClient interface
            // doesn't allow dynamic changes of this header. Unfortunately it
            // also doesn't allow creating a clone. 
            // https://connect.microsoft.com/VisualStudio/feedback/details/775683/httpclient-send-should-clone-httprequestmessage
            client.Dispose();
            client = GetClient(MimeFormat.Xml);
            serviceUri = string.Format( "{0}/Authors", baseUrl);
            response = client.Get(serviceUri);
            var authors = response.Content.ReadAs<List<DtoAuthor>>();

            foreach (var author in authors) {
                LogAuthor(serviceUri, author);
            }

            client.Dispose();
            // Get a reference to the first author
            client = GetClient(MimeFormat.Xml);
            // $top=1 asks for at most one author, but the body is still read as a list.
            // FirstOrDefault returns null on an empty list, and that skips every book step.
            serviceUri = string.Format("{0}/Authors?$top=1", baseUrl);
            response = client.Get(serviceUri);
            var firstAuthor = response.Content.ReadAs<List<DtoAuthor>>().FirstOrDefault();
            if (firstAuthor != null) {
                LogAuthor(serviceUri, firstAuthor);

                // Add a book to the first author.
                var newBook = new DtoBook() {
                    Title = randomBooks[rand.Next(randomBooks.Length)],
                    AuthorId = firstAuthor.Id
                };

                client.Dispose();
                client = GetClient(MimeFormat.Xml);
                serviceUri = string.Format("{0}/AddBook", baseUrl);
                request = new HttpRequestMessage(HttpMethod.Post, new Uri(serviceUri));
                request.Content = new ObjectContent<DtoBook>(newBook, "application/xml");
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                response = client.Send(request);
                var savedBook = response.Content.ReadAs<DtoBook>();
                LogBook(serviceUri, savedBook);

                // Get the first book
                client.Dispose();
                client = GetClient(MimeFormat.Xml);
                serviceUri = string.Format("{0}/Books?$top=1", baseUrl);
                response = client.Get(serviceUri);
                var firstBook = response.Content.ReadAs<List<DtoBook>>().FirstOrDefault();
                // If the list is empty, firstBook is null and string.Format renders it as empty
                // text after the URI.
                LogBook(serviceUri, firstBook);
            }
            client.Dispose();

            // Blocks until Enter is pressed so the console output stays visible.
            Console.ReadLine();
        }

        private void LogAuthor(string action, DtoAuthor author) {
            // The output has the form "uri:author", with the author shown through its ToString.
            Console.WriteLine(string.Format("{0}:{1}", action, author));
        }

        private void LogBook(string action, DtoBook book) {
            Console.WriteLine(string.Format("{0}:{1}", action, book));
        }

        /// <summary>
        /// Main builds one Program and runs the simulation once.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            var program = new Program();
            program.SimpleSimulation();
        }

        /// <summary>
        /// Returns a new client whose default Accept header matches the format; an unlisted value
        /// adds no header. The caller owns the client and must dispose it.
        /// </summary>
        private static HttpClient GetClient(MimeFormat format) {
            var client = new HttpClient();
            switch (format) {
                case MimeFormat.Xml:
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    break;
                case MimeFormat.JSON:
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    break;
                default:
                    break;
            }

            return client;
        }
    }
}
