// Stand-in for the WCF Web API preview, which no registry serves: its synchronous HttpClient calls
// and its typed content.
using System.Net.Http.Headers;
using Microsoft.ApplicationServer.Http;

namespace System.Net.Http
{
	public class ObjectContent<T> : ByteArrayContent
	{
		public ObjectContent(T value, string mediaType) : base(MediaTypeFormats.Write(typeof(T), value, mediaType))
		{
			Headers.ContentType = new MediaTypeHeaderValue(mediaType);
		}
	}

	public static class HttpClientExtensions
	{
		public static HttpResponseMessage Get(this HttpClient client, string requestUri)
		{
			return client.GetAsync(requestUri).Result;
		}

		public static HttpResponseMessage Send(this HttpClient client, HttpRequestMessage request)
		{
			return client.SendAsync(request).Result;
		}

		public static T ReadAs<T>(this HttpContent content)
		{
			return (T)MediaTypeFormats.Read(typeof(T), content.ReadAsStreamAsync().Result, content.Headers.ContentType.MediaType);
		}
	}
}
