// Stand-in for the WCF Web API preview, which no registry serves: the configuration a mapped route uses.
using System;
using System.Net.Http;
using System.ServiceModel;

namespace Microsoft.ApplicationServer.Http
{
	public class WebApiConfiguration
	{
		// The preview's switch; this stand-in routes by WebGet and WebInvoke alone and has no use for it.
		public WebApiConfiguration(bool option)
		{
		}

		public Func<Type, InstanceContext, HttpRequestMessage, object> CreateInstance { get; set; }

		public Action<InstanceContext, object> ReleaseInstance { get; set; }

		public bool EnableTestClient { get; set; }
	}
}
