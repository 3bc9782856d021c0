/*
 * Logging contract with one method per severity; Error and Fatal also accept an exception.
 */
using System;

namespace Restful.WCFService.Services.Contracts
{
	public interface ILoggerService
	{

		void Info(string message);

		void Warn(string message);

		void Debug(string message);

		void Error(string message);

		void Error(Exception ex);

		void Fatal(string message);

		void Fatal(Exception ex);
	}
}
