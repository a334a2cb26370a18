using System;
using System.Collections;
using System.Linq;
using System.Net.Mail;
using log4net;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// The program's log, handed on to log4net (configured in web.config / App.config): messages, exceptions and
    /// objects, which are written out with their public properties. Monitor and MonitorEmail write to the loggers
    /// "Monitor" and "MonitorEmail".
    /// </summary>
    public static class ObjectDumper
    {
        static readonly ILog log = LogManager.GetLogger(typeof(ObjectDumper));

        public static void Debug(object item)
        {
            if (log.IsDebugEnabled)
                log.Debug(Dump(item));
        }

        public static void Info(object item)
        {
            if (log.IsInfoEnabled)
                log.Info(Dump(item));
        }

        public static void Warn(object item)
        {
            if (log.IsWarnEnabled)
                log.Warn(Dump(item));
        }

        public static void Error(this Exception exception)
        {
            log.Error(exception.Message, exception);
        }

        public static void Error(object message, Exception exception)
        {
            log.Error(message, exception);
        }

        /// <summary>
        /// A record of a request, with its user agent in the log4net property "userAgent".
        /// </summary>
        public static void Monitor(string message, string userAgent)
        {
            ThreadContext.Properties["userAgent"] = userAgent;
            LogManager.GetLogger("Monitor").Info(message);
            ThreadContext.Properties.Remove("userAgent");
        }

        public static void MonitorEmail(string title, MailMessage message)
        {
            LogManager.GetLogger("MonitorEmail").Info(string.Format("{0}: from {1} to {2}: {3}", title, message.From, message.To, message.Subject));
        }

        static string Dump(object item)
        {
            if (item == null || item is string || item is Exception || item.GetType().IsPrimitive)
                return Convert.ToString(item);
            if (item is IEnumerable)
                return string.Join(Environment.NewLine, ((IEnumerable)item).Cast<object>().Select(Dump));
            return item.GetType().Name + " { " + string.Join(", ", item.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + " = " + Value(p, item))) + " }";
        }

        static string Value(System.Reflection.PropertyInfo property, object item)
        {
            try
            {
                return Convert.ToString(property.GetValue(item, null));
            }
            catch (Exception e)
            {
                return "(" + e.GetBaseException().Message + ")";
            }
        }
    }
}
