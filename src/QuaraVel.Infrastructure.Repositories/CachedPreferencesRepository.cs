/*
 * Loads user preferences from an XML configuration file once, keeps them in memory, and hands out
 * clones so callers cannot change the cached copy. GetPreferences fills the cache on its first
 * call through GetDeserializedOrDefault. That method falls back to defaults when the file is
 * absent, is not valid Preferences XML, or has a blank UserID, and it derives the active blocks
 * and user database paths. SavePreferences overwrites the file and refreshes the cache, and
 * loading also calls it when defaults replaced a file that carried a location.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.Repositories {
    public class CachedPreferencesRepository : IPreferencesRepository
    {
        private readonly IRuntimeEnvironment environment;
        /// <summary>
        /// Null until the first load or save; every later read is served from this object.
        /// </summary>
        private Preferences cachedPreferences;

        public CachedPreferencesRepository(IRuntimeEnvironment environment)
        {
            this.environment = environment;
        }


        public Preferences GetPreferences()
        {
            if (cachedPreferences == null) {
                cachedPreferences = GetDeserializedOrDefault();
            }

            return cachedPreferences.Clone() as Preferences;
        }

        public void SavePreferences(Preferences preferences) {
            // FileMode.Create truncates any existing file, so the written XML is the whole new
            // content, and FileShare.None blocks other opens while it is written.
            using (var fileStream = new FileStream(environment.ConfigurationFilePath, FileMode.Create, FileAccess.Write, FileShare.None)) {
                var serializer = new XmlSerializer(typeof(Preferences));
                serializer.Serialize(fileStream, preferences);
            }

            // A clone is cached, so later edits the caller makes to the passed object do not reach
            // the cache.
            cachedPreferences = preferences.Clone() as Preferences;
        }


        private Preferences GetDeserializedOrDefault()
        {
            Preferences result = null;

            if (File.Exists(environment.ConfigurationFilePath))
            {
                using (var fileStream = File.OpenRead(environment.ConfigurationFilePath))
                {
                    var serializer = new XmlSerializer(typeof(Preferences));
                    try
                    {
                        result = serializer.Deserialize(fileStream) as Preferences;
                    }
                    catch (InvalidOperationException)
                    {
                        // Deserialize reports malformed XML as InvalidOperationException, and such
                        // a file is then handled exactly like a missing one.
                        result = null;
                    }
                }
            }
            // Location is read before result may be swapped for defaults, so it can be carried
            // over; it is empty when there was no usable file.
            var location = string.Copy(result?.Location ?? string.Empty);

            var resultWasReplacedWithDefault = false;
            
            // A blank UserID makes the whole file invalid: defaults with a fresh GUID replace it,
            // keeping only Location and the culture derived from it.
            if (result == null || string.IsNullOrWhiteSpace(result.UserID))
            {
                result = GetDefaultPreferences();

                if (!string.IsNullOrWhiteSpace(location))
                {
                    result.Location = location;
                    result.CultureName = result.GlobalizedLocation;

                    resultWasReplacedWithDefault = true;
                }
            }

            // Applies when no culture was set, e.g. defaults built without a stored location.
            if (result.CultureName == null)
            {
                result.CultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }

            // Active paths are recomputed on every load from the Use flags; with UseAltBlocksFile
            // false the environment default wins even if AltBlocksFile holds another path.
            result.BlocksFilePath = result.UseAltBlocksFile ? result.AltBlocksFile : environment.DefaultBlocksFilePath;
            result.UserDBFile = result.UseAltUserDBFile ? result.AltUserDBFile : environment.DefaultUserDbFilePath;

            // Only a replacement that kept a location is written back; plain defaults stay in
            // memory until a later save.
            if (resultWasReplacedWithDefault)
            {
                SavePreferences(result);
            }

            return result;
        }

        private Preferences GetDefaultPreferences()
        {
            return new Preferences {
                AltBlocksFile = environment.DefaultBlocksFilePath,
                UseAltBlocksFile = false,
                AltUserDBFile = environment.DefaultUserDbFilePath,
                UseAltUserDBFile = false,
                AdditionalPercent = 5,
                UserID = Guid.NewGuid().ToString(),
                Email = string.Empty,
                ServerFileName = environment.ServerFileName,
                UseDWGUnits = false,
                RoundingMode = (int)MidpointRounding.AwayFromZero,
                ConductorRoundingMode = -1,
                ReportRoundingMode = (int)MidpointRounding.AwayFromZero,
                WriteCommentsToBOM = true,
                BlockScaleFactor = 1.0,
                SortBomByDescription = false
            };
        }

    }
}
