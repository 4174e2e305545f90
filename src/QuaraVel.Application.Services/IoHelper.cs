/*
 * Handles the database file transfer and the network calls to the database server.
 * UpdateIsRequired compares the server file's Last-Modified time with the local file's write time
 * and also fires a usage report. DownloadFileFromWeb downloads to a temporary file and swaps it
 * in, keeping the old file as a backup that RestoreBackup can put back. Post and SendUserParts
 * upload user-defined parts, one request each, and report the result for each part. All local
 * files live in the plugin's resources folder.
 */
namespace QuaraVel.Application.Services {
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Text;
    using System.IO;
    using Core.Entities;
    using System.Windows;
    using System.Net.NetworkInformation;
    using Resources;
    using System.Globalization;
    using System.Collections.Generic;

    public class IOHelper {

        public IOHelper(IPreferencesRepository preferencesRepository, ICommandLine cadCommandLine, IRuntimeEnvironment pluginEnvironment) {
            this.preferencesRepository = preferencesRepository;
            this.cadCommandLine = cadCommandLine;
            this.pluginEnvironment = pluginEnvironment;
        }
        private readonly IPreferencesRepository preferencesRepository;
        private readonly ICommandLine cadCommandLine;
        private readonly IRuntimeEnvironment pluginEnvironment;

        public static string DbFileLocalName {
            get { return "database.zip"; }
        }
        const string dbFileLocal_tempName = "database.zip.temp";
        const string dbFileLocal_backupName = "database.zip.backup";
        const string host = "db-server.example";

        /// <summary>
        /// Sends user id, location, CAD name and assembly version as a form post. Any failure is
        /// ignored, and the response is never read.
        /// </summary>
        private void SendUserInfo() {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://db-server.example/stat.php");
            string postData = "user_id=" + preferencesRepository.GetPreferences().UserID + "&" + "location=" + preferencesRepository.GetPreferences().Location + "&" + "cad_name=" + pluginEnvironment.CadName + "&" + "version=" + pluginEnvironment.AssemblyVersion;
            byte[] byteArray = Encoding.ASCII.GetBytes(postData);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = byteArray.Length;

            try {
                using (Stream dataStream = request.GetRequestStream()) {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
            } catch { }
        }

        public bool UpdateIsRequired(string serverFileName) {
            // The usage report runs on its own task and is not awaited, so it cannot delay or fail
            // the check.
            new Task(SendUserInfo).Start();
            string path = Path.Combine("http://db-server.example/images/download/", serverFileName);
            DateTime? dt = null;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
            // A HEAD request fetches only headers. Any network error or error status returns
            // false, so an unreachable server means no update.
            request.Method = "HEAD";
            try {
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    if (response.StatusCode == HttpStatusCode.OK && dt.ToString() != response.Headers.Get("Last-Modified")) {
                        dt = response.LastModified;
                    }
                    request.Abort();
                }
            } catch {
                return false;
            }

            var dbLocalFile = Path.Combine(pluginEnvironment.ResourcesFolder, IOHelper.DbFileLocalName);
            // For a missing local file this returns 1601-01-01 as local time, so any server date
            // counts as newer and the file gets downloaded.
            var fileWriteTime = File.GetLastWriteTime(dbLocalFile);
            if (!dt.HasValue)
                return false;
            // An update is needed only when the server date is strictly later; equal times mean no
            // update.
            if (DateTime.Compare(dt.Value, fileWriteTime) > 0) {
                return true;
            } else {
                return false;
            }
        }

        public bool DownloadFileFromWeb(string serverFileName) {
            string uriFile = Path.Combine("http://db-server.example/images/download/", serverFileName);
            string path = Path.Combine(pluginEnvironment.ResourcesFolder, IOHelper.DbFileLocalName);
            var path_temp = Path.Combine(pluginEnvironment.ResourcesFolder, dbFileLocal_tempName);
            var path_backup = Path.Combine(pluginEnvironment.ResourcesFolder, dbFileLocal_backupName);
            WebClient webClient = new WebClient();
            try {
                using (webClient) {
                    // Downloading to a temporary name keeps the current database intact if the
                    // transfer breaks.
                    webClient.DownloadFile(new Uri(uriFile), path_temp);
                }
                if (File.Exists(path_temp)) {
                    var fileInfo = new FileInfo(path_temp);
                    // A file of 1024 bytes or less is rejected and the method returns false,
                    // leaving the current database in place.
                    if (fileInfo.Length > 1024) {
                        if (File.Exists(path)) {
                            // File.Replace puts the new file in place and renames the old one to
                            // the backup name, overwriting any earlier backup.
                            File.Replace(path_temp, path, path_backup);
                        } else {
                            File.Move(path_temp, path);
                        }
                        return true;
                    }
                }
                return false;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Moves the backup over the current database without keeping a further backup, so the
        /// backup file is used up. With no backup it throws FileNotFoundException.
        /// </summary>
        public void RestoreBackup() {
            var path = Path.Combine(pluginEnvironment.ResourcesFolder, IOHelper.DbFileLocalName);
            string path_backup = Path.Combine(pluginEnvironment.ResourcesFolder, dbFileLocal_backupName);
            if (!File.Exists(path_backup))
                throw new FileNotFoundException();
            File.Replace(path_backup, path, null);
        }

        /// <summary>
        /// Returns the server's answer from the X-QuaraVelPost header, or "Error" when that header
        /// is empty. When the connection or the response fails, it returns readable error text
        /// instead. Callers treat only "OK" as success. The timeout is 100 seconds.
        /// </summary>
        public string Post(string Data) {
            WebRequest request = WebRequest.Create("http://db-server.example/addelements.php") as HttpWebRequest;
            request.Method = "POST";
            request.Timeout = 100000;
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] sentData = Encoding.UTF8.GetBytes(Data);
            request.ContentLength = sentData.Length;
            Stream sendStream;
            try {
                sendStream = request.GetRequestStream();
                sendStream.Write(sentData, 0, sentData.Length);
                sendStream.Close();
            } catch (Exception ex) {
                return "Ошибка подключения: " + ex.Message;
            }

            string strAnswer = string.Empty;
            try {
                using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse) {
                    // A status other than OK returns text naming that status instead of the header
                    // value.
                    if (webResponse.StatusCode != HttpStatusCode.OK) {
                        string strError = "HttpWebResponse.StatusCode = " + webResponse.StatusCode.ToString();
                        webResponse.Close();
                        return strError;
                    }
                    strAnswer = webResponse.GetResponseHeader("X-QuaraVelPost");
                    if (string.IsNullOrEmpty(strAnswer)) {
                        strAnswer = "Error";
                    }
                }
            } catch (Exception ex) {
                return "Ошибка: " + ex.Message;
            }
            return strAnswer;
        }

        /// <summary>Opens the file in the program the OS associates with its extension.</summary>
        public static void OpenFileInDefaultApp(string path) {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the file read-write with no sharing and closes it at once. Returns false when the
        /// file is missing, locked by another process, or not accessible.
        /// </summary>
        public static bool CanWrite(string path) {
            try {
                FileStream reader = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                reader.Dispose();
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Pings the server with a 5-second timeout and stops with a message box if it does not
        /// answer. Otherwise it posts each part and prints its id and the server reply. Every reply
        /// other than "OK" counts as a failure for the final summary dialog.
        /// </summary>
        public void SendUserParts(IEnumerable<UserPart> userParts) {
            try {
                var pingResult = new Ping().Send(host, 5000);
                if (pingResult.Status != IPStatus.Success) {
                    MessageBox.Show("Нет соединения с " + host, "Подключение", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            } catch (Exception ex) {
                MessageBox.Show("Произошла ошибка:" + Environment.NewLine + ex.Message, Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            cadCommandLine.WriteMessage("Отправка комплектующих в общую базу:");
            cadCommandLine.WriteMessage("--------------------------");
            cadCommandLine.WriteMessage("Марка               Статус");
            cadCommandLine.WriteMessage("--------------------------");
            int count = 0;
            foreach (var item in userParts) {
                // Text fields are URL-encoded. Weight is formatted with en-US culture so the
                // decimal separator is a point, for example 1.5 rather than 1,5.
                var postdata = "user_id=" + this.preferencesRepository.GetPreferences().UserID + "&" + "email=" + WebUtility.UrlEncode(this.preferencesRepository.GetPreferences().Email) + "&"
                    + string.Format("id_default_heading={0}", item.Id_default_heading) + "&" + "id_element=" + WebUtility.UrlEncode(item.ID_element) + "&" + "longName=" + WebUtility.UrlEncode(item.LongName) + "&"
                    + "language=" + this.preferencesRepository.GetPreferences().Culture.TwoLetterISOLanguageName + "&" + "code=" + WebUtility.UrlEncode(item.Code) + "&" + "originFactory=" + WebUtility.UrlEncode(item.Supplier) + "&"
                    + "unit=" + WebUtility.UrlEncode(item.Unit) + "&" + "weight=" + item.Weight.ToString(new CultureInfo("en-US"));
                string res = Post(postdata);
                if (res != "OK") {
                    count++;
                }
                cadCommandLine.WriteMessage(string.Format("{0}\t\t- {1}", item.ID_element, res));
            }
            if (count == 0) {
                MessageBox.Show("Таблица успешно отправлена.", Res_Strings.Information, MessageBoxButton.OK, MessageBoxImage.Information);
            } else {
                MessageBox.Show("В процессе отправки возникли ошибки.\nОтчет выведен в командную строку.", Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
