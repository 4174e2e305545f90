/*
 * Builds the commands tab's buttons and the single command they share. Each PaletteCommand pairs a
 * localized label and tooltip with the name sent to the command line. SendCommand gets that name
 * as its parameter. IsEnabled raises a change notice so the view can grey out the buttons.
 */
using System.Collections.Generic;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;

namespace QuaraVel.Application.UserInterface.ViewModels
{
    /// <summary>
    /// The palette's commands tab: one button for each command of the add-in, sent to the command
    /// line as if typed. The buttons are off while a command runs (IsEnabled).
    /// </summary>
    public class PaletteCommandsViewModel : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the buttons are usable until something sets it false.
        /// </summary>
        private bool isEnabled = true;

        // The buttons are the same for every location.
        public PaletteCommandsViewModel(ICommandLine commandLine, string location)
        {
            // The parameter is cast to string: null passes through as null, and any other type
            // throws InvalidCastException.
            SendCommand = new RelayCommand(command => commandLine.SendStringToExecute((string)command));
            // The list's order is the buttons' order. The two cable-list entries share one tooltip
            // but send different names; the second label adds the export text.
            Commands = new List<PaletteCommand>
            {
                new PaletteCommand(Res_Strings.cmd_MatchProperties, Res_Strings.cmd_MatchPropertiesToolTip, "ESMT_COPYXDATA"),
                new PaletteCommand(Res_Strings.cmd_MultiLeader, Res_Strings.cmd_MultiLeaderToolTip, "ESMT_MYMLEADER"),
                new PaletteCommand(Res_Strings.cmd_Crossing, Res_Strings.cmd_CrossingToolTip, "ESMT_CROSSING"),
                new PaletteCommand(Res_Strings.cmd_DeleteData, Res_Strings.cmd_DeleteDataToolTip, "ESMT_DELETE_DATA"),
                new PaletteCommand(Res_Strings.cmd_DrawDimensions, Res_Strings.cmd_DrawDimensionsToolTip, "ESMT_DRAW_DIMENSIONS"),
                new PaletteCommand(Res_Strings.cmd_LineScheme, Res_Strings.cmd_LineSchemeToolTip, "ESMT_LINE_SCHEME"),
                new PaletteCommand(Res_Strings.cmd_ListOfCables, Res_Strings.cmd_ListOfCablesToolTip, "ESMT_LIST_OF_CABLES"),
                new PaletteCommand(Res_Strings.cmd_ListOfCables + " - " + Res_Strings.BomWin_ExportToExcel, Res_Strings.cmd_ListOfCablesToolTip, "ESMT_LIST_OF_CABLES_2"),
                new PaletteCommand(Res_Strings.cmd_EditUserDB, Res_Strings.cmd_EditUserDBToolTip, "ESMT_EDIT_USERDB"),
                new PaletteCommand(Res_Strings.cmd_ImportUserDataBase, Res_Strings.cmd_ImportUserDataBaseToolTip, "ESMT_IMPORT_USER_DATABASE"),
                new PaletteCommand(Res_Strings.cmd_Help, Res_Strings.cmd_HelpToolTip, "ESMT_HELP"),
            };
        }

        /// <summary>
        /// Built once in the constructor; no later code changes it.
        /// </summary>
        public List<PaletteCommand> Commands { get; }

        /// <summary>Takes the command's name.</summary>
        public RelayCommand SendCommand { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set { isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }
    }

    /// <summary>
    /// Immutable once built: every value comes through the constructor.
    /// </summary>
    public class PaletteCommand
    {
        public PaletteCommand(string label, string toolTip, string name) { Label = label; ToolTip = toolTip; Name = name; }
        public string Label { get; }
        public string ToolTip { get; }
        public string Name { get; }
    }
}
