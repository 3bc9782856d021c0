/*
 * Adapts ILoggerService to a log4net logger named after this class and forwards each call at the
 * matching level.
 */
using log4net;
using Restful.WCFService.Services.Contracts;
using log4net.Config;
using System;

namespace Restful.WCFService.Services.Implementation
{
	public class Log4NetLoggerService : ILoggerService
	{
		readonly bool isConfigured = false;
		ILog logger;

		public Log4NetLoggerService()
		{
			// isConfigured is readonly and false, so every construction fetches the logger and
			// reruns XmlConfigurator.Configure.
			if (!isConfigured)
			{
				// Every method dereferences logger, so it has to be assigned here.
				logger = LogManager.GetLogger(typeof(Log4NetLoggerService));
				XmlConfigurator.Configure();
			}
		}

		public void Info(string message)
		{
			logger.Info(message);
		}

		public void Warn(string message)
		{
			logger.Warn(message);
		}

		public void Debug(string message)
		{
			logger.Debug(message);
		}

		public void Error(string message)
		{
			logger.Error(message);
		}

		public void Error(Exception ex)
		{
			// The message goes in as text and ex is passed as well, so log4net records the
			// exception details; a null ex throws.
			logger.Error(ex.Message, ex);
		}

		public void Fatal(string message)
		{
			logger.Fatal(message);
		}

		public void Fatal(Exception ex)
		{
			logger.Fatal(ex.Message, ex);
		}
	}
}
