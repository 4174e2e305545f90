/*
 * Loads preferences from an XML file at the environment's configuration path once, keeps them in
 * memory, and returns the result of Clone rather than the cached instance. GetPreferences fills
 * the cache lazily through GetDeserializedOrDefault. That method falls back to generated defaults
 * when the file is missing, is not valid XML for Preferences, or has a blank user ID. When an old
 * location had to be carried over, it writes those defaults straight back through SavePreferences.
 * SavePreferences overwrites the file and then replaces the cache with a clone of what was
 * written.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class CachedPreferencesRepository : IPreferencesRepository
    {
        private readonly IRuntimeEnvironment environment;
        /// <summary>
        /// Null until the first GetPreferences or SavePreferences call; after that it holds the
        /// last loaded or saved preferences.
        /// </summary>
        private Preferences cachedPreferences;
        public CachedPreferencesRepository(IRuntimeEnvironment environment)
        {
            this.environment = environment;
        }
        public Preferences GetPreferences()
        {
            if (cachedPreferences == null)
            {
                cachedPreferences = GetDeserializedOrDefault();
            }
            // Callers get a clone, so edits they make reach the cache only by calling
            // SavePreferences.
            return cachedPreferences.Clone() as Preferences;
        }
        public void SavePreferences(Preferences preferences)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other openers
            // out while it is written.
            using (var stream = new FileStream(environment.ConfigurationFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var xmlSerializer = new XmlSerializer(typeof(Preferences));
                xmlSerializer.Serialize(stream, preferences);
            }
            // The cache is replaced only after serialization finished, so a failed write leaves
            // the previous cached value in place.
            cachedPreferences = preferences.Clone() as Preferences;
        }

        private Preferences GetDeserializedOrDefault()
        {
            Preferences res = null;
            if (File.Exists(environment.ConfigurationFilePath))
            {
                using (var stream = File.OpenRead(environment.ConfigurationFilePath))
                {
                    var xmlSerializer = new XmlSerializer(typeof(Preferences));
                    try
                    {
                        // XmlSerializer reports malformed or mismatched XML as
                        // InvalidOperationException, which leads to the default path below; other
                        // exceptions, such as IO errors, still propagate.
                        res = xmlSerializer.Deserialize(stream) as Preferences;
                    }
                    catch (InvalidOperationException)
                    {
                        res = null;
                    }
                }
            }

            // Captured before res may be replaced, so a location from an otherwise unusable file
            // survives into the new defaults.
            var oldLocation = res?.Location ?? string.Empty;
            var shouldPersist = false;
            // A file without a UserID counts as unusable: every other stored value is dropped and
            // a fresh GUID is generated.
            if (res == null || string.IsNullOrWhiteSpace(res.UserID))
            {
                res = GetDefaultPreferences();
                if (!string.IsNullOrWhiteSpace(oldLocation))
                {
                    res.Location = oldLocation;
                    // Set after Location so GlobalizedLocation is read from the carried-over
                    // location; shouldPersist then writes the new UserID and location to disk.
                    res.CultureName = res.GlobalizedLocation;
                    shouldPersist = true;
                }
            }
            // Only null is replaced; an empty culture name from the file is kept as is.
            if (res.CultureName == null)
            {
                res.CultureName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            // These paths are recomputed on every load from the Use flags, so whatever the file
            // held for BlocksFilePath and UserDBFile is ignored.
            res.BlocksFilePath = res.UseAltBlocksFile ? res.AltBlocksFile : environment.DefaultBlocksFilePath;
            res.UserDBFile = res.UseAltUserDBFile ? res.AltUserDBFile : environment.DefaultUserDbFilePath;
            // Plain defaults with no old location are not written here; they stay only in memory
            // until a caller saves.
            if (shouldPersist)
            {
                SavePreferences(res);
            }
            return res;
        }

        private Preferences GetDefaultPreferences()
        {
            return new Preferences()
            {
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
                SchemeSpanRoundingMode = -1,
                ReportRoundingMode = (int)MidpointRounding.AwayFromZero,
                WriteCommentsToBOM = true,
                BlockScaleFactor = 1.0,
                SortBomByDescription = false
            };
        }
    }
}
