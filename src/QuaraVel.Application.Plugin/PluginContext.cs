/*
 * Creates the plugin's services once: the constructor builds a Ninject kernel from one module and
 * immediately resolves each service into a property, so all of them are ready as soon as
 * construction returns. Callers read the services from the properties, while the kernel itself
 * stays private.
 */
using QuaraVel.Core.Repositories;
using QuaraVel.Infrastructure.Repositories;
using Ninject.Modules;
using Ninject;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Application.Services;
using SLCore;

namespace QuaraVel.Application.Plugin
{
    public class PluginContext
    {
        private IKernel kernel;

        public PluginContext()
        {
            BuildKernel();
        }

        public FormsBootstrapper FormsBootstrapper { get; private set; }
        public PluginEnvironment PluginEnvironment { get; private set; }

        public IPreferencesRepository PreferencesRepository { get; private set; }

        public CADUtils CADUtils { get; private set; }
        internal FactoryCAD FactoryCAD { get; private set; }
        internal CadObserver CadObserver { get; private set; }
        public ICadFacade CadFacade { get; private set; }
        public PaletteSetManager PaletteSetManager { get; private set; }

        public QuaraVelDbContext QuaraVelDbContext { get; private set; }
        public DbUpdateService DbUpdater { get; private set; }

        public Userdatabase UserDataBase { get; private set; }
        /// <summary>
        /// Unlike the other properties, this setter is public, so outside code may replace the
        /// repository after the kernel has supplied it.
        /// </summary>
        public ILocalizedDataRowRepository LocalizedDataRowRepository { get; set; }

        /// <summary>
        /// Services are resolved in the listed order, and an exception from any Get propagates out
        /// of the constructor, so no PluginContext is produced. The kernel also builds each
        /// service's constructor arguments, for example FormsBootstrapper's preferences,
        /// environment and CAD facade.
        /// </summary>
        private void BuildKernel()
        {
            // All bindings come from QuaravelModule; a service not bound there cannot be resolved
            // below.
            this.kernel = new StandardKernel(new QuaravelModule());
            this.PluginEnvironment = kernel.Get<PluginEnvironment>();
            this.PreferencesRepository = kernel.Get<IPreferencesRepository>();
            this.LocalizedDataRowRepository = kernel.Get<ILocalizedDataRowRepository>();
            this.FormsBootstrapper = kernel.Get<FormsBootstrapper>();
            this.CADUtils = kernel.Get<CADUtils>();
            this.FactoryCAD = kernel.Get<FactoryCAD>();
            this.CadObserver = kernel.Get<CadObserver>();
            this.CadFacade = kernel.Get<ICadFacade>();
            this.QuaraVelDbContext = kernel.Get<QuaraVelDbContext>();
            this.PaletteSetManager = kernel.Get<PaletteSetManager>();
            this.DbUpdater = kernel.Get<DbUpdateService>();
            this.UserDataBase = kernel.Get<Userdatabase>();
        }
    }
}
