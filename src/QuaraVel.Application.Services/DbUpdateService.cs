/*
 * Runs the database refresh and reports each step on the CAD command line. It asks IOHelper
 * whether the server copy is newer, downloads it if so, and otherwise keeps the local file. Any
 * exception during these steps triggers a restore from the backup that an earlier successful
 * download left behind.
 */
namespace QuaraVel.Application.Services {
    using System;
    using Resources;
    using Core.Entities;

    public class DbUpdateService {

        public DbUpdateService(ICommandLine cadCommandLine, IPreferencesRepository preferencesRepository, IOHelper ioHelper) {
            this.cadCommandLine = cadCommandLine;
            this.preferencesRepository = preferencesRepository;
            this.ioHelper = ioHelper;
        }

        public void UpdateDatabaseIfNeeded() {
            try {
                cadCommandLine.WriteMessage(Res_Strings.ed_checkUpdates);
                // An unreachable server or a failed header request takes the no-update branch,
                // since UpdateIsRequired returns false in those cases.
                if (ioHelper.UpdateIsRequired(preferencesRepository.GetPreferences().ServerFileName)) {
                    cadCommandLine.WriteMessage(Res_Strings.ed_copying);
                    if (ioHelper.DownloadFileFromWeb(preferencesRepository.GetPreferences().ServerFileName)) {
                        cadCommandLine.WriteMessage(Res_Strings.ed_downloading);
                        cadCommandLine.WriteMessage(Res_Strings.ed_downloadOK + Environment.NewLine);
                    } else {
                        cadCommandLine.WriteMessage(Res_Strings.ed_updateFailed);
                        cadCommandLine.WriteMessage(Res_Strings.ed_downloadingFromOldFile);
                        cadCommandLine.WriteMessage(Res_Strings.ed_downloadOK + Environment.NewLine);
                    }
                } else {
                    cadCommandLine.WriteMessage(Res_Strings.ed_UpdatesNotFound);
                    cadCommandLine.WriteMessage(Res_Strings.ed_downloading);
                    cadCommandLine.WriteMessage(Res_Strings.ed_downloadOK + Environment.NewLine);
                }

            } catch (Exception ex) {
                cadCommandLine.WriteMessage(Res_Strings.ed_ErrorOccurred + " " + ex.Message);
                try {
                    cadCommandLine.WriteMessage(Res_Strings.ed_restoringFromBackup);
                    ioHelper.RestoreBackup();
                    cadCommandLine.WriteMessage(Res_Strings.ed_downloading);
                    cadCommandLine.WriteMessage(Res_Strings.ed_downloadOK + Environment.NewLine);
                } catch {
                    throw;
                }
            }
        }

        private readonly ICommandLine cadCommandLine;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly IOHelper ioHelper;
    }
}
