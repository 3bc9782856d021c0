/*
 * Serves as an xUnit class fixture: construction waits until the service's test page succeeds;
 * Dispose kills the started bash process by id and waits for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Restful.Tests
{
	// Starts the service with the README's start command, and stops what it started.
	public class ServiceFixture : IDisposable
	{
		public const string BaseUrl = "http://localhost:8300/ef/";
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
		readonly Process service;

		public ServiceFixture()
		{
			service = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "002_RestfulWCFService/start.sh")) { UseShellExecute = false });
			// Up to 120 polls half a second apart, about a minute; a refused connection arrives as
			// an AggregateException and means not ready yet.
			for (var i = 0; i < 120; i++)
			{
				try
				{
					if (new HttpClient().Get(BaseUrl + "test").IsSuccessStatusCode)
						return;
				}
				catch (AggregateException)
				{
				}
				Thread.Sleep(500);
			}
			Dispose();
			throw new TimeoutException("the service did not start");
		}

		public void Dispose()
		{
			Process.Start("kill", service.Id.ToString()).WaitForExit();
			service.WaitForExit();
		}
	}
}
