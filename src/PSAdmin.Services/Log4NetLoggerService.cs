/*
 * Forwards each logging call unchanged to a single log4net logger. Exception overloads pass the
 * exception's message as the text, with the exception attached so its details are logged too.
 */
using log4net;
using PSAdmin.Core.Interfaces;
using System;
using System.Reflection;

namespace PSAdmin.Services
{
    public class Log4NetLoggerService : ILoggerService
    {
        private ILog _logger;

        public Log4NetLoggerService()
        {
            // The declaring type of the running constructor is Log4NetLoggerService itself, so
            // every instance writes under that logger name whatever class uses it.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public void Info(string message)
        {
            _logger.Info(message);
        }

        public void Warn(string message)
        {
            _logger.Warn(message);
        }

        public void Debug(string message)
        {
            _logger.Debug(message);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }

        public void Error(Exception ex)
        {
            _logger.Error(ex.Message, ex);
        }

        public void Fatal(string message)
        {
            _logger.Fatal(message);
        }

        public void Fatal(Exception ex)
        {
            _logger.Fatal(ex.Message, ex);
        }
    }
}
