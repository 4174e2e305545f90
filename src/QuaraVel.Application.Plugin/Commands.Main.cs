using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.AutoCAD.Geometry;
using Ninject;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Resources;
using UserDbRepos = QuaraVel.Infrastructure.DataAccess.UserDbRepos;

namespace QuaraVel.Application.Plugin
{
    /// <summary>
    /// The host creates Commands through the parameterless constructor, so every service comes
    /// from the kernel that Plugin.Initialize sets.
    /// </summary>
    public partial class Commands
    {
        public static IKernel Kernel { get; set; }

        /// <summary>
        /// Tolerance in meters within which a pole, its equipment and the conductor ends count as
        /// touching.
        /// </summary>
        private const double precision = 0.1;

        private readonly CADUtils cadUtils;
        private readonly ICommandLine cadCommandLine;
        private readonly FactoryCAD factoryCAD;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly IRounding rounding;
        private readonly IRounding roundingForSpans;
        private readonly BomReportGenerator bomReportGenerator;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly PluginEnvironment pluginEnvironment;
        private readonly UserDbRepos.StructureRepository userDbStructureRepository;
        private readonly UserDbRepos.PartRepository userPartRepository;
        private readonly IMapper mapper;
        private readonly ICadFacade cadFacade;

        // The crossing command's points, shared with the preview drawn by MyInputMonitor.
        private Point3d point1;
        private Point3d point2;
        private Point3d pointInBetween;

        public Commands()
        {
            cadUtils = Kernel.Get<CADUtils>();
            cadCommandLine = Kernel.Get<ICommandLine>();
            factoryCAD = Kernel.Get<FactoryCAD>();
            preferencesRepository = Kernel.Get<IPreferencesRepository>();
            rounding = Kernel.Get<IRounding>("conductor");
            roundingForSpans = Kernel.Get<IRounding>("span");
            bomReportGenerator = Kernel.Get<BomReportGenerator>();
            objectTypeRepository = Kernel.Get<IObjectTypeRepository>();
            pluginEnvironment = Kernel.Get<PluginEnvironment>();
            userDbStructureRepository = Kernel.Get<UserDbRepos.StructureRepository>();
            userPartRepository = Kernel.Get<UserDbRepos.PartRepository>();
            mapper = Kernel.Get<IMapper>();
            cadFacade = Kernel.Get<ICadFacade>();
        }

        // Resolved on use: building the dialog service loads the WPF windows, so a host without
        // WPF fails only the command that opens a dialog, inside WrapMethod.
        private IDialogService dialogService => Kernel.Get<IDialogService>();
        private IEditUserDBCommand editUserDBCommand => Kernel.Get<IEditUserDBCommand>();

        /// <summary>
        /// Runs a command; a failure is reported on the command line and logged, never thrown
        /// into the host.
        /// </summary>
        private void WrapMethod(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                cadCommandLine.WriteMessage(Res_Strings.ed_Error + e.Message);
                Logger.GetLogger().Error(e, "Command failed");
            }
        }

        /// <summary>
        /// Asks the user to confirm in a message box. It stands apart from the commands because a
        /// method that names a WPF type can't even be compiled on a host without WPF: the whole
        /// command would fail before its first prompt instead of at this question.
        /// </summary>
        private static bool Confirm(string text, string caption, bool yesNo, bool question = false)
        {
            var result = System.Windows.MessageBox.Show(text, caption,
                yesNo ? System.Windows.MessageBoxButton.YesNo : System.Windows.MessageBoxButton.OKCancel,
                question ? System.Windows.MessageBoxImage.Question : System.Windows.MessageBoxImage.Warning);
            return result == System.Windows.MessageBoxResult.Yes || result == System.Windows.MessageBoxResult.OK;
        }

        /// <summary>
        /// The cable list for the workbook: the drawing table's columns without the three empty
        /// "actual" ones, named after the drawing table's header, since the sheet shows the column
        /// names as its header row.
        /// </summary>
        internal DataTable CreateListOfCables2(List<ConductorCadModel> conductors)
        {
            DataTable table = CreateListOfCables(conductors);
            while (table.Columns.Count > 6) table.Columns.RemoveAt(6);
            string[] names = { Res_Strings.loc_mark, Res_Strings.loc_start, Res_Strings.loc_end, Res_Strings.loc_, Res_Strings.loc_qty, Res_Strings.loc_length + ", " + Res_Strings.units_meter };
            for (int i = 0; i < names.Length; i++) table.Columns[i].ColumnName = names[i];
            return table;
        }
    }
}
