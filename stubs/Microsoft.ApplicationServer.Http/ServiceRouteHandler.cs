// Stand-in for the WCF Web API preview, which no registry serves: answers the requests under a mapped
// prefix by calling the resource's WebGet and WebInvoke methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Routing;
using Microsoft.ApplicationServer.Http.Dispatcher;

namespace Microsoft.ApplicationServer.Http
{
	class ServiceRouteHandler : IRouteHandler, IHttpHandler
	{
		const string TestForm = @"</ul><form onsubmit=""fetch(u.value,{method:m.value,headers:{'Content-Type':t.value,Accept:t.value},body:m.value=='GET'?null:b.value}).then(r=>r.text().then(x=>o.textContent=r.status+'\n'+x));return false"">
Method <input id=m value=GET> URI <input id=u value=Authors size=40> Type <input id=t value=application/xml><br>
<textarea id=b cols=80 rows=6></textarea><br><button>Send</button></form><pre id=o></pre></body></html>";

		static readonly Uri BaseUri = new Uri("http://localhost/");
		readonly Type serviceType;
		readonly WebApiConfiguration configuration;
		readonly List<Tuple<string, string, MethodInfo>> operations = new List<Tuple<string, string, MethodInfo>>();

		public ServiceRouteHandler(Type serviceType, WebApiConfiguration configuration)
		{
			this.serviceType = serviceType;
			this.configuration = configuration;
			foreach (var method in serviceType.GetMethods())
			{
				var get = method.GetCustomAttribute<WebGetAttribute>();
				var invoke = method.GetCustomAttribute<WebInvokeAttribute>();
				if (get != null)
					operations.Add(Tuple.Create("GET", get.UriTemplate, method));
				else if (invoke != null)
					operations.Add(Tuple.Create(invoke.Method, invoke.UriTemplate, method));
			}
		}

		public bool IsReusable
		{
			get { return true; }
		}

		public IHttpHandler GetHttpHandler(RequestContext requestContext)
		{
			return this;
		}

		public void ProcessRequest(HttpContext context)
		{
			var request = context.Request;
			var response = context.Response;
			var path = (string)request.RequestContext.RouteData.Values["path"] ?? "";
			if (configuration.EnableTestClient && request.HttpMethod == "GET" && path == "test")
			{
				response.ContentType = "text/html";
				response.Write("<html><body><h1>" + serviceType.Name + "</h1><ul>");
				foreach (var operation in operations)
					response.Write(string.Format("<li>{0} {1}</li>", operation.Item1, HttpUtility.HtmlEncode(operation.Item2)));
				response.Write(TestForm);
				return;
			}
			var match = operations.FirstOrDefault(o => o.Item1 == request.HttpMethod && new UriTemplate(o.Item2).Match(BaseUri, new Uri(BaseUri, path)) != null);
			if (match == null)
			{
				response.StatusCode = 404;
				return;
			}
			var method = match.Item3;
			var instance = configuration.CreateInstance(serviceType, null, new HttpRequestMessage(new HttpMethod(request.HttpMethod), request.Url));
			try
			{
				var args = method.GetParameters().Select(p => ReadBody(request, p.ParameterType)).ToArray();
				var result = method.Invoke(instance, args);
				var type = method.ReturnType;
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IQueryable<>))
				{
					type = typeof(List<>).MakeGenericType(type.GetGenericArguments());
					var list = (IList)Activator.CreateInstance(type);
					int top;
					// Only $top is read here, and a missing or non-integer value means no limit;
					// the preview's query composition on IQueryable results also took other OData
					// options such as $skip, $orderby and $filter.
					foreach (var item in ((IQueryable)result).Cast<object>().Take(int.TryParse(request.QueryString["$top"], out top) ? top : int.MaxValue))
						list.Add(item);
					result = list;
				}
				response.ContentType = MediaTypeFormats.IsJson(request.Headers["Accept"]) ? "application/json" : "application/xml";
				var body = MediaTypeFormats.Write(type, result, response.ContentType);
				response.OutputStream.Write(body, 0, body.Length);
			}
			catch (TargetInvocationException e) when (e.InnerException is HttpResponseException)
			{
				response.StatusCode = (int)((HttpResponseException)e.InnerException).StatusCode;
			}
			finally
			{
				configuration.ReleaseInstance(null, instance);
			}
		}

		static object ReadBody(HttpRequest request, Type type)
		{
			try
			{
				return MediaTypeFormats.Read(type, request.InputStream, request.ContentType);
			}
			catch
			{
				return null;
			}
		}
	}
}
