// Stand-in for the WCF Web API preview, which no registry serves: the XML and JSON formats that the
// service and the client both read and write.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Microsoft.ApplicationServer.Http
{
	static class MediaTypeFormats
	{
		public static bool IsJson(string mediaType)
		{
			return mediaType != null && mediaType.Contains("application/json");
		}

		static XmlObjectSerializer Serializer(Type type, string mediaType)
		{
			return IsJson(mediaType) ? new DataContractJsonSerializer(type) : (XmlObjectSerializer)new DataContractSerializer(type);
		}

		public static byte[] Write(Type type, object value, string mediaType)
		{
			var stream = new MemoryStream();
			Serializer(type, mediaType).WriteObject(stream, value);
			return stream.ToArray();
		}

		public static object Read(Type type, Stream stream, string mediaType)
		{
			return Serializer(type, mediaType).ReadObject(stream);
		}
	}
}
