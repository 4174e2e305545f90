/*
 * Registers the plugin's services in a Ninject kernel, mapping interfaces to implementations and
 * binding concrete classes to themselves. Bindings without a scope give a new instance per
 * request, while those in singleton scope share one instance within the kernel. The runtime
 * environment is built on demand by CreatePluginEnvironment. It finds the Resources folder from
 * the assembly location and picks the main database folder by probing whether the temp folder can
 * be written.
 */
using Ninject.Modules;
using Ninject.Syntax;
using System.IO;
using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.FileIO;

namespace QuaraVel.Application.Plugin
{
    partial class Registrations : NinjectModule
    {
        public override void Load()
        {
            // The two bindings are separate, each with its own singleton cache.
            // CreatePluginEnvironment can therefore run once for each, yielding two distinct
            // objects with the same values.
            Kernel.Bind<PluginEnvironment>().ToMethod(CreatePluginEnvironment).InSingletonScope();
            Kernel.Bind<IRuntimeEnvironment>().ToMethod(CreatePluginEnvironment).InSingletonScope();
            // One shared preferences repository, so every consumer gets the same instance.
            Kernel.Bind<IPreferencesRepository>().To<CachedPreferencesRepository>().InSingletonScope();
            Kernel.Bind<ICadFacade>().To<CadFacade>();
            Kernel.Bind<IObjectTypeRepository>().To<ObjectTypeRepository>();
            Kernel.Bind<IMapper>().To<ManualMapper>().InSingletonScope();
            Kernel.Bind<ICommandLine>().To<CadCommandLine>();
            Kernel.Bind<IDialogService>().ToMethod(CreateDialogService).InSingletonScope();
            


            // Three IRounding implementations differ only by name, so a consumer chooses one by
            // asking for conductor, part or span.
            Kernel.Bind<IRounding>().To<QuaraVel.Application.Services.Rounding>().Named("conductor");
            Kernel.Bind<IRounding>().To<QuaraVel.Application.Services.RoundingForParts>().Named("part");
            Kernel.Bind<IRounding>().To<QuaraVel.Application.Services.RoundingForSchemeSpans>().Named("span");
            Kernel.Bind<IEditUserDBCommand>().To<EditUserDBCommand>();
            Kernel.Bind<ICopyToMyPartsService>().To<CopyToMyPartsService>();
                
            Kernel.Bind<CADUtils>().ToSelf();
            Kernel.Bind<FactoryCAD>().ToSelf();
            // The observer, palette manager and culture switcher are singletons, so all consumers
            // share one instance of each.
            Kernel.Bind<CadObserver>().ToSelf().InSingletonScope();
            Kernel.Bind<PaletteSetManager>().ToSelf().InSingletonScope();
            Kernel.Bind<StructureFactory>().ToSelf();
            Kernel.Bind<Commands>().ToSelf();
            Kernel.Bind<ExportToExcel>().ToSelf();
            Kernel.Bind<ExportToWord>().ToSelf();
            Kernel.Bind<AutoPlacer>().ToSelf();
            Kernel.Bind<BomReportGenerator>().ToSelf();
            Kernel.Bind<BomDwgReportGenerator>().ToSelf();
            Kernel.Bind<UserDbProvider>().ToSelf();
            Kernel.Bind<CultureSwitcher>().ToSelf().InSingletonScope();

            // main database repositories
            Kernel.Bind<MainDbProvider>().ToSelf();
            Kernel.Bind<StandardProjectsRepository>().ToSelf();
            Kernel.Bind<HeadingRepository>().ToSelf();
            Kernel.Bind<TableInfoHelper>().ToSelf();
            Kernel.Bind<UnitRepository>().ToSelf();
            Kernel.Bind<SupplierRepository>().ToSelf();
            Kernel.Bind<CategoryRepository>().ToSelf();
            Kernel.Bind<LocatoinRepository>().ToSelf();
            Kernel.Bind<PartRepository>().ToSelf();
            Kernel.Bind<StructureRepository>().ToSelf();
            Kernel.Bind<StructuresPartsRepository>().ToSelf();
            Kernel.Bind<StructuresLinksRepository>().ToSelf();
            Kernel.Bind<ConductorRepository>().ToSelf();
            Kernel.Bind<TrenchesRepository>().ToSelf();
            Kernel.Bind<TrenchesPartsRepository>().ToSelf();
            Kernel.Bind<TrenchesTypesRepository>().ToSelf();
            Kernel.Bind<IntermediatePoleRepository>().ToSelf();
            Kernel.Bind<PricelistRepository>().ToSelf();
            Kernel.Bind<PartsPricesRepository>().ToSelf();
            Kernel.Bind<WorkRepository>().ToSelf();

            Kernel.Bind<PartFactory>().ToSelf();
            Kernel.Bind<ConductorFactory>().ToSelf();
            Kernel.Bind<TrenchFactory>().ToSelf();
            Kernel.Bind<TreeViewFactory>().ToSelf();
            Kernel.Bind<WorkFactory>().ToSelf();

            // user database repositories
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.StructureWorkRepository>().ToSelf();
            // These user-database classes are fully qualified because several share names with the
            // main-database repositories bound above through the MainDbRepos import.
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.WorksFoldersRepository>().ToSelf();
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.StructuresFoldersRepository>().ToSelf();
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.StructuresPartsRepository>().ToSelf();
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.StructureRepository>().ToSelf();
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.PartRepository>().ToSelf();
            Kernel.Bind<QuaraVel.Infrastructure.DataAccess.UserDbRepos.WorkRepository>().ToSelf();

        }
        /// <summary>
        /// Resources sit two levels above the assembly folder. For an assembly in X\a\b, this gives
        /// X\Resources. The main database goes to the temp folder, and to Resources only when the
        /// temp folder cannot be written.
        /// </summary>
        private PluginEnvironment CreatePluginEnvironment(Ninject.Activation.IContext context)
        {
            // Starts from the folder of the assembly holding Plugin. The context parameter is
            // unused and exists to fit Ninject's ToMethod delegate.
            var dirName = Path.GetDirectoryName(typeof(Plugin).Assembly.Location);
            // Directory.GetParent returns null at a drive root, so the assembly must sit at least
            // two folders deep.
            var parentDir = Directory.GetParent(Directory.GetParent(dirName)!.ToString());
            var resourcesDir = Path.Combine(parentDir!.ToString(), "Resources");
            const string platformName = "AutoCAD";
            var mainDbFolder = Path.GetTempPath();
            if (!IsDirectoryWritable(mainDbFolder))
            {
                mainDbFolder = resourcesDir;
            }


            // The platform name is a fixed string here, and the other two values are the folders
            // found above.
            return new PluginEnvironment(platformName, resourcesDir, mainDbFolder);
        }
        /// <summary>
        /// Checks write access by creating a real file rather than reading permissions.
        /// </summary>
        private static bool IsDirectoryWritable(string dirPath)
        {
            try
            {
                // A random name avoids clashing with existing files. DeleteOnClose removes the
                // probe file when the using block disposes the stream, and a one-byte buffer keeps
                // the probe small.
                using (var fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch
            {
                // Any exception, such as denied access or a missing folder, counts as not
                // writable.
                return false;
            }
        }
    }
}
