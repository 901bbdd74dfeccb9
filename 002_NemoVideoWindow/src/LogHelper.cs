/*
 * Builds one log4net logger when the class is first used. It attaches a size-rolling file appender
 * to it and sends every static and instance call to that logger.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace NemoVideoWindow
{
    /// <summary>
    /// The program's log (log4net, a rolling file in the program's AppData folder), in both forms the files call: static
    /// Info/Error/Warning and Instance().WriteInfo/WriteError.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Field initializers run in textual order, so the logger exists before the instance whose
        /// methods use it.
        /// </summary>
        private static readonly ILog s_log = CreateLog();
        private static readonly LogHelper s_instance = new LogHelper();

        private static ILog CreateLog()
        {
            ILog log = LogManager.GetLogger(typeof(LogHelper));
            try
            {
                // Each line holds the time, thread, a padded level and the message. log4net
                // objects take their options only after ActivateOptions is called.
                PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline");
                layout.ActivateOptions();
                // The file rolls at 10MB and keeps 10 numbered backups. Because StaticLogFileName
                // is set, the current file always keeps the name videowindow.log.
                RollingFileAppender appender = new RollingFileAppender
                {
                    File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CommonFunc.GetAppdataInternalPathName(), "log", "videowindow.log"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = 10,
                    MaximumFileSize = "10MB",
                    StaticLogFileName = true,
                    Layout = layout
                };
                appender.ActivateOptions();
                // The appender is attached to this assembly's repository, so every logger in it
                // writes to the file.
                BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetExecutingAssembly()), appender);
            }
            catch (Exception)
            {
                // without a writable folder the program runs unlogged
            }
            // The logger is returned whether or not setup succeeded, so callers never get null.
            return log;
        }

        public static LogHelper Instance()
        {
            return s_instance;
        }

        public static void Info(string msg)
        {
            s_log.Info(msg);
        }

        public static void Warning(string msg)
        {
            s_log.Warn(msg);
        }

        public static void Error(string msg)
        {
            s_log.Error(msg);
        }

        /// <summary>
        /// This writes to the same logger as the static Info, so lines from both calling forms mix
        /// in one file.
        /// </summary>
        public void WriteInfo(string msg)
        {
            s_log.Info(msg);
        }

        public void WriteError(string msg)
        {
            s_log.Error(msg);
        }
    }
}
