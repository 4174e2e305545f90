/*
 * Registers the plugin's services with a Ninject kernel and supplies the factory methods for the
 * objects that need setup before use. Unscoped bindings get a new instance on every resolution,
 * while singleton bindings keep one instance for the kernel's life. The factories resolve one
 * another through the kernel: the user database asks for preferences and the data context, the
 * data context asks for the runtime environment, and that environment comes from the
 * plugin-environment factory. The dialog service is built once with its view-model-to-window
 * pairs.
 */
using System.IO;
using Ninject.Modules;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.Repositories;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Application.Services;
using QuaraVel.Core.Utilities;
using QuaraVel.Application.UserInterface;

namespace QuaraVel.Application.Plugin
{
    internal class QuaravelModule : NinjectModule
    {
        public override void Load()
        {
            // PluginEnvironment and IRuntimeEnvironment each have their own singleton scope, so
            // resolving both gives two separate objects built by the same factory with equal
            // values.
            Kernel.Bind<PluginEnvironment>().ToMethod(this.CreatePluginEnvironment).InSingletonScope();
            Kernel.Bind<IRuntimeEnvironment>().ToMethod(this.CreatePluginEnvironment).InSingletonScope();
            Kernel.Bind<IPreferencesRepository>().To<CachedPreferencesRepository>().InSingletonScope();
            Kernel.Bind<UserDatabase>().ToMethod(this.CreateUserDataBase).InSingletonScope();
            Kernel.Bind<QuaraVelDbContext>().ToMethod(this.CreateDbContext).InSingletonScope();
            // Bindings without a scope call use Ninject's default transient scope, so each
            // resolution creates a new object.
            Kernel.Bind<ILocalizedDataRowRepository>().To<LocalizedDataRowRepository>();
            Kernel.Bind<CADUtils>().ToSelf();
            Kernel.Bind<ICadFacade>().To<CadFacade>();
            Kernel.Bind<FactoryCAD>().ToSelf();
            Kernel.Bind<CadObserver>().ToSelf().InSingletonScope();
            Kernel.Bind<PaletteSetManager>().ToSelf().InSingletonScope();
            Kernel.Bind<ITypesOfObjectsRepository>().To<TypesOfObjectsRepository>();
            Kernel.Bind<PartRepository>().ToSelf();
            Kernel.Bind<StructureRepository>().ToSelf();
            Kernel.Bind<ConductorRepository>().ToSelf();
            Kernel.Bind<TrenchRepository>().ToSelf();
            Kernel.Bind<Commands>().ToSelf();
            Kernel.Bind<StandardProjectsRepository>().ToSelf();
            Kernel.Bind<SymbolRepository>().ToSelf();
            Kernel.Bind<IOHelper>().ToSelf();
            Kernel.Bind<ExportToODF>().ToSelf();
            Kernel.Bind<ExportToExcel>().ToSelf();
            Kernel.Bind<ExportToAutoCAD>().ToSelf();
            Kernel.Bind<AutoPlacer>().ToSelf();
            Kernel.Bind<ICommandLine>().To<CadCommandLine>();
            Kernel.Bind<DAL>().ToSelf();
            Kernel.Bind<IDialogService>().ToMethod(this.CreateDialogService).InSingletonScope();
            Kernel.Bind<IRounding>().To<Rounding>();
        }

        /// <summary>
        /// Because the binding is a singleton, UserDBFile is read from preferences only on the
        /// first resolution, and later changes to that preference do not reach this instance.
        /// </summary>
        private UserDatabase CreateUserDataBase(Ninject.Activation.IContext context)
        {
            var preferencesRepository = (IPreferencesRepository)context.Kernel.GetService(typeof(IPreferencesRepository));
            var dbContext = (QuaraVelDbContext)context.Kernel.GetService(typeof(QuaraVelDbContext));
            return new UserDatabase(preferencesRepository.GetPreferences().UserDBFile, dbContext);
        }

        /// <summary>
        /// Создание контекста БД для работы с MySQL
        /// </summary>
        private QuaraVelDbContext CreateDbContext(Ninject.Activation.IContext context)
        {
            // The resources folder comes from CreatePluginEnvironment, so the archive sits in the
            // Resources folder beside the plugin assembly. For example, an assembly at
            // D:\App\Plugin.dll gives D:\App\Resources\database.zip.
            var runtimeEnvironment = (IRuntimeEnvironment)context.Kernel.GetService(typeof(IRuntimeEnvironment));
            string zipPath = Path.Combine(runtimeEnvironment.ResourcesFolder, @"database.zip");
            // Builds a semicolon-separated key=value string with zip, password and entry keys, and
            // each key after the first has a leading space, e.g.
            // "zip=D:\App\Resources\database.zip; password=…; entry=database.xml".
            string zipOptions = "zip=" + zipPath + ";" + " password=" + "<zip-password>" + ";" + " entry=" + @"database.xml";
            var provider1 = new ZipDataSetProvider(zipOptions);
            var provider2 = new MySqlDataSetProvider(string.Empty);
            return new QuaraVelDbContext(provider1, provider2);
        }

        private PluginEnvironment CreatePluginEnvironment(Ninject.Activation.IContext context)
        {
            var location = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "Resources");
            string cadName = "nanoCAD";
            var result = new PluginEnvironment { CadName = cadName, ResourcesFolder = location };
            // These paths are built from file-name properties that PluginEnvironment itself
            // supplies, so they must be read from result after ResourcesFolder has been set.
            result.BlocksFilePath = Path.Combine(result.ResourcesFolder, result.BlocksFileName);
            result.ConfigurationFilePath = Path.Combine(result.ResourcesFolder, result.ConfigurationFileName);
            result.UserDatabaseFilePath = Path.Combine(result.ResourcesFolder, result.UserDatabaseFileName);
            result.IsDebug = false;
            return result;
        }

        private IDialogService CreateDialogService(Ninject.Activation.IContext context)
        {
            // The cast picks the constructor overload that takes a Window, with null passed as the
            // owner.
            var dialogService = new DialogService((System.Windows.Window)null);
            // Each Register call pairs a view-model type with the window type the service opens
            // for it. The singleton binding means these registrations run once per kernel.
            dialogService.Register<AboutViewModel, AboutWindow>();
            dialogService.Register<AutomaticPlacementViewModel, AutomaticPlacement>();
            dialogService.Register<SettingsViewModel, SettingsWindow>();
            dialogService.Register<SelectLocationViewModel, SelectLocationWindow>();
            dialogService.Register<CrossingViewModel, CrossingWindow>();
            dialogService.Register<ChangeDrawingSymbolViewModel, ChangeDrawingSymbolWindow>();
            dialogService.Register<GroupEditorViewModel, GroupEditorWindow>();
            dialogService.Register<MechWindowViewModel, MechWindow>();
            dialogService.Register<ConductorsWindowVeiwModel, ConductorsWindow>();
            dialogService.Register<PartsWindowViewModel, PartsWindow>();

            dialogService.Register<SendStructureViewModel, SendStructure>();
            dialogService.Register<UserPartsViewModel, UserPartsWindow>();
            dialogService.Register<SelectPoleViewModel, SelectPoleWindow>();
            dialogService.Register<SendUserPartsViewModel, SendUserPartsWindow>();
            return dialogService;
        }
    }
}
