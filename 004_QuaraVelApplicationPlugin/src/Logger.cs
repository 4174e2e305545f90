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

        public static NLog.Logger GetLogger()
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
            return factory.GetLogger("QuaraVel");
        }
    }
}
