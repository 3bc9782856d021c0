/*
 * Sets up log4net and a MEF catalog that is driven by conventions rather than attributes. The
 * catalog maps the logger, the generic repository and the entity context to their contracts. A
 * container over that catalog goes to the Web API configuration, and the "ef" route prefix is
 * bound to EFResource.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Registration;
using System.Web.Routing;
using Microsoft.ApplicationServer.Http;
using Restful.Entities;
using Restful.WCFService.Mef;
using Restful.WCFService.WebApi;
using Restful.WCFService.Services.Implementation;

namespace Restful.WCFService
{
	public class Global : System.Web.HttpApplication
	{
		private void Application_Start(object sender, EventArgs e)
		{
			var registrationBuilder = new RegistrationBuilder();
			log4net.Config.XmlConfigurator.Configure();
			// With Shared, the container builds one logger and hands the same instance to every
			// part that imports ILoggerService.
			registrationBuilder.ForType(typeof(Log4NetLoggerService)).Export(builder => builder.AsContractType(typeof(Services.Contracts.ILoggerService))).SetCreationPolicy(CreationPolicy.Shared);
			// With NonShared on an open generic, the container closes Repository<> for each
			// IRepository<T> asked for and gives each import a new repository.
			registrationBuilder.ForType(typeof(Repository<>)).Export(builder => builder.AsContractType(typeof(IRepository<>))).SetCreationPolicy(CreationPolicy.NonShared);
			// Each import gets a new TESTEntities, so every EFResource holds its own unit of work.
			registrationBuilder.ForType(typeof(TESTEntities)).Export(builder => builder.AsContractType(typeof(IUnitOfWork))).SetCreationPolicy(CreationPolicy.NonShared);
			var aggregateCatalog = new AggregateCatalog(new AssemblyCatalog(typeof(Global).Assembly, registrationBuilder), new AssemblyCatalog(typeof(Repository<>).Assembly, registrationBuilder));
			// DisableSilentRejection makes a part with an unsatisfiable import throw instead of
			// being quietly dropped.
			var sessionContainer = new CompositionContainer(aggregateCatalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
			var componentContainer = new CompositionContainer(aggregateCatalog, sessionContainer);

			var mefConfiguration = new MefConfiguration(sessionContainer);
			mefConfiguration.EnableTestClient = true;

			// The test client is enabled on this configuration, and the container passed to it
			// serves CreateInstance for every resource.
			RouteTable.Routes.SetDefaultHttpConfiguration(mefConfiguration);
			RouteTable.Routes.MapServiceRoute<EFResource>("ef");
		}
	}
}
