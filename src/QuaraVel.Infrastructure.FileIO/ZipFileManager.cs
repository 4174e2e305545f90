/*
 * Unpacks the database archive named by the runtime environment into its database folder, then
 * marks the extracted database file hidden and read-only. ExtractDbFile runs these steps in order,
 * so MainDbFilePath must name a file the archive produces.
 */
using Ionic.Zip;
using System.IO;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.FileIO
{
    /// <summary>
    /// Manages access to the file containing DB
    /// </summary>
    public class ZipFileManager
    {
        private readonly IRuntimeEnvironment pluginEnvironment;


        public ZipFileManager(IRuntimeEnvironment pluginEnvironment)
        {
            this.pluginEnvironment = pluginEnvironment;
        }


        public void ExtractDbFile()
        {
            var zipFilePath = pluginEnvironment.MainZipDbFilePath;
            if (!File.Exists(zipFilePath))
            {
                // A missing archive stops the call before anything is extracted or changed.
                throw new FileNotFoundException(null, zipFilePath);
            }

            Extract(zipFilePath, pluginEnvironment.MainDbFolder, "ZIP_PASSWORD_PLACEHOLDER");

            SetAttributes(pluginEnvironment.MainDbFilePath);
        }


        private void Extract(string zipFilePath, string targetDir, string password = null)
        {
            using (var zip = ZipFile.Read(zipFilePath))
            {
                zip.Password = password;
                // Files already in the target folder are overwritten without raising an error.
                zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                zip.ExtractAll(targetDir);
            }
        }


        private void SetAttributes(string filePath)
        {
            // The new flags are ORed into the current attributes, so any attributes already set
            // are kept.
            File.SetAttributes(filePath,
                File.GetAttributes(filePath) |
                FileAttributes.Hidden |
                FileAttributes.ReadOnly
            );
        }
    }
}
