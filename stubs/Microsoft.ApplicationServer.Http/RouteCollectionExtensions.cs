// Stand-in for the WCF Web API preview, which no registry serves: maps a resource class under a prefix.
using System.Web.Routing;

namespace Microsoft.ApplicationServer.Http
{
	public static class RouteCollectionExtensions
	{
		static WebApiConfiguration defaultConfiguration;

		public static void SetDefaultHttpConfiguration(this RouteCollection routes, WebApiConfiguration configuration)
		{
			defaultConfiguration = configuration;
		}

		public static void MapServiceRoute<T>(this RouteCollection routes, string prefix)
		{
			routes.Add(new Route(prefix + "/{*path}", new ServiceRouteHandler(typeof(T), defaultConfiguration)));
		}
	}
}
