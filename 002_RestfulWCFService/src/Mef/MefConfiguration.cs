using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using Microsoft.ApplicationServer.Http;
using Restful.WCFService.WebApi;

namespace Restful.WCFService.Mef
{
	/// <summary>
	/// MefConfiguration must be instantiated in the Global.asax.cs Application_Start
	/// event, and must be passed an instance of a CompositionContainer class
	/// </summary>
	public class MefConfiguration : WebApiConfiguration
	{
		/// <summary>
		/// Resources are built and released through MEF, so EFResource and its imports come from
		/// the container rather than being constructed with new.
		/// </summary>
		public MefConfiguration(CompositionContainer container) : base(true)
		{
			CreateInstance = (Type t, InstanceContext i, HttpRequestMessage m) =>
			                 	{
			                 		var contractName = AttributedModelServices.GetContractName(t);
			                 		var typeIdentity = AttributedModelServices.GetTypeIdentity(t);
			                 		// NonShared creation gives every request its own EFResource,
			                 		// with a fresh unit of work and repositories; ExactlyOne makes
			                 		// the lookup fail unless exactly one export matches.
			                 		var import = new ContractBasedImportDefinition(contractName, typeIdentity, null, ImportCardinality.ExactlyOne, false, false, CreationPolicy.NonShared);
			                 		return container.GetExports(import).First().Value;
			                 	};

			ReleaseInstance = (i, o) =>
			                  	{
			                  		(o as IDisposable).Dispose();
			                  		// ReleaseExport is given a newly built Lazy wrapping the
			                  		// instance, not the export that GetExports returned.
			                  		var exportedValue = new Lazy<EFResource>(() => (EFResource)o);
			                  		container.ReleaseExport(exportedValue);
			                  	};
		}
	}
}
