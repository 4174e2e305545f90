using System.IO;
using NLog.Config;
using NLog.Targets;

namespace QuaraVel.Application.Plugin
{
    /// <summary>
    /// The add-in's NLog logger, configured in code: one file in the temp folder, beside the
    /// extracted main database. While IsOn is false no rule is set, so nothing is written.
    /// </summary>
    public static class Logger
    {
        private static readonly NLog.LogFactory factory = new NLog.LogFactory();

        public static bool IsOn { get; set; }
        public static string AppVersion { get; set; }
        public static string AppId { get; set; }
        public static string FilePath => Path.Combine(Path.GetTempPath(), "QuaraVel.log");

        /// <summary>
        /// The configuration is built on the first call after IsOn was set, when AppVersion and
        /// AppId are known, and kept until IsOn changes.
        /// </summary>
        public static NLog.Logger GetLogger()
        {
            if (configuredFor != IsOn)
                Configure();
            return factory.GetLogger("QuaraVel");
        }

        private static bool? configuredFor;

        private static void Configure()
        {
            var config = new LoggingConfiguration(factory);
            if (IsOn)
            {
                var file = new FileTarget("file")
                {
                    FileName = FilePath,
                    Layout = "${longdate}|${level}|" + AppVersion + "|" + AppId + "|${message}|${all-event-properties}|${exception:format=tostring}"
                };
                config.AddRuleForAllLevels(file);
            }
            factory.Configuration = config;
            configuredFor = IsOn;
        }
    }
}
