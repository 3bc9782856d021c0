using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using Microsoft.ApplicationServer.Http;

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
			var exports = new ConcurrentDictionary<object, Export>();
			CreateInstance = (Type t, InstanceContext i, HttpRequestMessage m) =>
			                 	{
			                 		var contractName = AttributedModelServices.GetContractName(t);
			                 		var typeIdentity = AttributedModelServices.GetTypeIdentity(t);
			                 		// NonShared creation gives every request its own EFResource,
			                 		// with a fresh unit of work and repositories; ExactlyOne makes
			                 		// the lookup fail unless exactly one export matches.
			                 		var import = new ContractBasedImportDefinition(contractName, typeIdentity, null, ImportCardinality.ExactlyOne, false, false, CreationPolicy.NonShared);
			                 		var export = container.GetExports(import).First();
			                 		exports[export.Value] = export;
			                 		return export.Value;
			                 	};

			ReleaseInstance = (i, o) =>
			                  	{
			                  		(o as IDisposable).Dispose();
			                  		// ReleaseExport is given the export that GetExports returned, so the
			                  		// container lets go of the part and its NonShared imports.
			                  		Export exportedValue;
			                  		exports.TryRemove(o, out exportedValue);
			                  		container.ReleaseExport(exportedValue);
			                  	};
		}
	}
}
