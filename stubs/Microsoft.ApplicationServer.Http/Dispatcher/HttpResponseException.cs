// Stand-in for the WCF Web API preview, which no registry serves: ends a request with a status code.
using System;
using System.Net;

namespace Microsoft.ApplicationServer.Http.Dispatcher
{
	public class HttpResponseException : Exception
	{
		public HttpResponseException(HttpStatusCode statusCode) : base(statusCode.ToString())
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; private set; }
	}
}
