using System.IO;
using Ionic.Zip;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.Services
{
    public class ZipFileManager
    {
        private readonly IRuntimeEnvironment pluginEnvironment;

        /// <summary>
        /// If the database is encrypted, can use Ionic.Zip Library to decrypt it
        /// </summary>
        /// <param name="pluginEnvironment">Runtime environment providing the database paths</param>
        public ZipFileManager(IRuntimeEnvironment pluginEnvironment)
        {
            this.pluginEnvironment = pluginEnvironment;
        }

        public void ExtractDbFile()
        {
            string zipFile = pluginEnvironment.MainZipDbFilePath;
            // Fails early with the archive path when the zip is missing, before any extraction
            // starts.
            if (!File.Exists(zipFile))
                throw new FileNotFoundException(null, zipFile);
            
            // The archive is extracted before attributes are set, because the database file must
            // exist at MainDbFilePath before it can be marked.
            Extract(zipFile, pluginEnvironment.MainDbFolder, password:"ZIP_PASSWORD_PLACEHOLDER");

            SetAttributes(pluginEnvironment.MainDbFilePath);
        }

        /// <summary>
        /// Extracts the zip into the target folder, using the password if the zip is encrypted
        /// </summary>
        private void Extract(string zipFilePath, string targetDir, string password = null)
        {
            using (ZipFile zip1 = ZipFile.Read(zipFilePath))
            {
                zip1.Password = password;
                // Overwriting silently lets a repeated extraction replace an older copy instead of
                // throwing on existing files.
                zip1.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                zip1.ExtractAll(targetDir);
            }
        }

        /// <summary>
        /// Sets the hidden and readonly attribute to the database file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        private void SetAttributes(string filePath)
        {
            // OR-ing in the flags keeps any attributes the file already has, adding Hidden and
            // ReadOnly.
            File.SetAttributes(filePath,
                  File.GetAttributes(filePath)
                          | FileAttributes.Hidden | FileAttributes.ReadOnly);
        }
    }
}
