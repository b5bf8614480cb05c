using System;
using log4net;

namespace OPI
{
    /// <summary>
    /// Log4net front used by every part: one logger per source type. Log4net itself is configured by
    /// the programs (GESCOMUtility.InitLog4net, XmlConfigurator).
    /// </summary>
    public static class LogFileManager
    {
        public static void Debug(string message, Type source, Exception ex = null) { LogManager.GetLogger(source).Debug(message, ex); }

        public static void Info(string message, Type source, Exception ex = null) { LogManager.GetLogger(source).Info(message, ex); }

        public static void Info(string message) { Info(message, typeof(LogFileManager)); }

        public static void Error(string message, Type source, Exception ex = null) { LogManager.GetLogger(source).Error(message, ex); }

        public static void Fatal(string message, Type source, Exception ex = null) { LogManager.GetLogger(source).Fatal(message, ex); }
    }
}
