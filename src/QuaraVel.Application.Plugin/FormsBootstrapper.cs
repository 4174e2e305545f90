/*
 * Builds the plugin's forms and view models from three injected dependencies: preferences, the
 * plugin environment and the CAD facade. Two of its builders read saved settings from XML files in
 * the environment's resources folder. When reading fails, they fall back to built-in defaults.
 * They then attach a Save action that writes the view model back to that same file.
 */
using System;
using System.Linq;
using QuaraVel.Core.Repositories;
using QuaraVel.Infrastructure.Repositories;
using QuaraVel.Application.UserInterface;
using System.Windows.Forms;
using QuaraVel.Application.UserInterface.Components;
using System.IO;
using QuaraVel.Core.Utilities;
using SLCore;
using SLCore.Views;
using SLCore.ViewModels;

namespace QuaraVel.Application.Plugin
{
    public class FormsBootstrapper
    {
        private readonly IPreferencesRepository preferencesRepository;
        private readonly PluginEnvironment environment;
        private readonly ICadFacade cadFacade;

        public FormsBootstrapper(
            IPreferencesRepository preferencesRepository, PluginEnvironment environment, ICadFacade cadFacade)
        {
            this.preferencesRepository = preferencesRepository;
            this.environment = environment;
            this.cadFacade = cadFacade;
        }

        public PaletteProperties GetPaletteProperties()
        {
            return new PaletteProperties(preferencesRepository.GetPreferences().Culture);
        }

        public AboutForm GetAbout()
        {
            return new AboutForm(new AboutViewModel()
            {
                AssemblyCopyright = environment.AssemblyCopyright,
                AssemblyProduct = environment.AssemblyProduct,
                AssemblyVersion = environment.AssemblyVersion,
                CadName = environment.CadName
            });
        }

        /// <summary>
        /// Any exception while loading, such as an absent or unreadable file, discards the partial
        /// result and uses the default variants with the first one selected. A loaded file whose
        /// saved variant name matches no variant leaves SelectedVariant null rather than failing.
        /// </summary>
        public AutomaticPlacement GetAutomaticPlacement()
        {
            var filePath = Path.Combine(environment.ResourcesFolder, environment.AutomaticPlacementFileName);

            AutomaticPlacementViewModel vm = null;
            try
            {
                vm = filePath.DeserializeXml<AutomaticPlacementViewModel>();
                vm.SelectedVariant = vm.Variants.FirstOrDefault(e => e.Name.Equals(vm.SelectedVariantName));
            }
            catch
            {
                vm = new AutomaticPlacementViewModel() { Variants = AutomaticPlacementViewModel.GetDefaultVariants() };
                vm.SelectedVariant = vm.Variants.First();
            }
            finally
            {
                // Runs after either branch, so the loaded or default view model gets the CAD
                // facade and a Save that overwrites the file path it was read from.
                vm.CadFacade = cadFacade;
                vm.Save = () => vm.SerializeObject(filePath);
            }

            return new AutomaticPlacement(vm);
        }

        /// <summary>
        /// The caller's span and pole distance replace whatever the file held; on a load failure
        /// they seed a fresh view model instead.
        /// </summary>
        public CrossingViewModel GetCrossingViewModel(double span, double object_DistanceToPole1)
        {
            var filePath = Path.Combine(environment.ResourcesFolder, environment.CrossingFileName);

            CrossingViewModel vm = null;
            try
            {
                vm = filePath.DeserializeXml<CrossingViewModel>();
                vm.Span = span;
                vm.Object_DistanceToPole1 = object_DistanceToPole1;
                return vm;
            }
            catch
            {
                vm = new CrossingViewModel(span, object_DistanceToPole1);
                return vm;
            }
            finally
            {
                // This runs after the return value is chosen but before the caller receives it;
                // because vm refers to that returned object, Save is attached on both the loaded
                // and fallback paths.
                vm.Save = () => vm.SerializeObject(filePath);
            }
        }

        public SettingsWindow GetSettingsWindow()
        {
            return new SettingsWindow(new SettingsViewModel(preferencesRepository, cadFacade, environment));
        }

        public SelectLocationWindow GetSelectLocationWindow()
        {
            return new SelectLocationWindow(new SelectLocationViewModel(preferencesRepository));
        }
    }
}
