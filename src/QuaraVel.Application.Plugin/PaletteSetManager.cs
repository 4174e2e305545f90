/*
 * Builds and owns the palette set with four tabs (commands, an assembly picker, a linear-object
 * picker and a properties panel) and wires it to CadObserver events. When the observer reports a
 * selection, a new drawing view model is built for the picked object and shown in the properties
 * panel. Modification events refresh that view model only when its handle matches. Busy and idle
 * events disable and enable the commands tab, and hiding or showing the palette switches the
 * observer's notifications off or on. Other code drives the palette through the toggle, the hide
 * and the two list-refresh methods.
 */
using Autodesk.AutoCAD.Windows;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Application.UserInterface.ViewModels;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Resources;
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Ninject;
using PartRepository = QuaraVel.Infrastructure.DataAccess.MainDbRepos.PartRepository;
using StructureRepository = QuaraVel.Infrastructure.DataAccess.UserDbRepos.StructureRepository;

namespace QuaraVel.Application.Plugin
{
	public class PaletteSetManager
	{
		/// <summary>
		/// Stores the injected services, builds the palette at once, then hooks observer events.
		/// The rounding service is the one bound under the name "conductor", and it is passed only
		/// to conductor specificators.
		/// </summary>
		public PaletteSetManager(CadObserver cadObserver, ICadFacade cadFacade, IPreferencesRepository preferencesRepository,
			StructureFactory structureFactory, StructureRepository userDbStructureRepository, ConductorFactory conductorFactory,
			TrenchFactory trenchFactory, StandardProjectsRepository standardProjectsRepository, TreeViewFactory treeViewFactory, CategoryRepository categoryRepository,
			PartRepository partRepository, ConductorRepository conductorRepository, HeadingRepository headingRepository,
			PartFactory partFactory, WorkFactory workFactory, IObjectTypeRepository objectTypeRepository,
			IDialogService dialogService, ICommandLine cadCommandLine, [Named("conductor")] IRounding rounding,
			BomDwgReportGenerator bomDwgReportGenerator, CultureSwitcher cultureSwitcher, IRuntimeEnvironment environment, IMapper mapper, ICopyToMyPartsService copyToMyPartsService)
		{
			this.cadObserver = cadObserver;
			this.cadFacade = cadFacade;
			this.preferencesRepository = preferencesRepository;
			this.structureFactory = structureFactory;
			this.userDbStructureRepository = userDbStructureRepository;
			this.conductorFactory = conductorFactory;
			this.trenchFactory = trenchFactory;
			this.standardProjectsRepository = standardProjectsRepository;
			this.treeViewFactory = treeViewFactory;
			this.categoryRepository = categoryRepository;
			this.partRepository = partRepository;
			this.conductorRepository = conductorRepository;
			this.headingRepository = headingRepository;
			this.partFactory = partFactory;
			this.workFactory = workFactory;
			this.objectTypeRepository = objectTypeRepository;
			this.dialogService = dialogService;
			this.cadCommandLine = cadCommandLine;
			this.rounding = rounding;
			this.bomDwgReportGenerator = bomDwgReportGenerator;
			this.cultureSwitcher = cultureSwitcher;
			this.environment = environment;
			this.mapper = mapper;
			this.copyToMyPartsService = copyToMyPartsService;

			// The palette must exist before the handlers below run, because they read
			// paletteCommandsVM, which CreatePaletteSet assigns.
			CreatePaletteSet();

			// With no active drawing the palette is hidden. The next two handlers grey out the
			// commands tab while the CAD application is busy and enable it again once it is idle.
			cadObserver.ActiveDocumentIsNull += HidePaletteSet;
			cadObserver.LeavingQuiescentState += () => { paletteCommandsVM.IsEnabled = false; };
			cadObserver.EnteringQuiescentState += () => { paletteCommandsVM.IsEnabled = true; };
		}

		/// <summary>
		/// Flips visibility and returns the new state, where true means now shown. Each time the
		/// palette opens, the properties panel is reset to its empty view with an empty message, so
		/// it does not keep showing an earlier selection.
		/// </summary>
		public bool TogglePaletteSet()
		{
			bool visible = !PaletteSet.Visible;
			PaletteSet.Visible = visible;
			if (visible) paletteProps?.ShowNothing(string.Empty);

			return visible;
		}

		public void HidePaletteSet()
		{
			PaletteSet.Visible = false;
		}

		public void UpdatePaletteInsertStructure()
		{
			// Reloads the assembly picker's items; the null-conditional call does nothing while
			// the view model is unset.
			selectStructureViewModel?.UpdateItems();
		}

		public void UpdatePaletteInsertPline()
		{
			// Same as above for the cable picker.
			selectLinearObjectViewModel?.UpdateItems();
		}

		/// <summary>
		/// Reads the dark-theme flag and the location from the preferences, creates the palette set
		/// under a fixed GUID and command name, and builds the three WPF tab controls with their
		/// view models. The properties panel is also WPF, but it is wrapped in an ElementHost that
		/// fills its tab and is added with Add rather than AddVisual.
		/// </summary>
		private void CreatePaletteSet()
		{
			var isDarkTheme = preferencesRepository.GetPreferences().IsDarkTheme;
			var paletteId = "D61D0875-A507-4b73-8B5F-9266BEACD598";
			// The GUID gives the palette set a stable identity, which AutoCAD uses to remember its
			// size and docking between sessions.
			paletteSet = new PaletteSet(Res_Strings.palette_name, "ESMT_SHOW_PALETTESET", new Guid(paletteId));

			paletteCommandsVM = new PaletteCommandsViewModel(cadCommandLine, preferencesRepository.GetPreferences().Location);
			var paletteCommands = new PaletteCommands(paletteCommandsVM, isDarkTheme, environment.CadName);

			selectStructureViewModel = new SelectStructureViewModel(treeViewFactory, structureFactory, userDbStructureRepository, cadFacade, preferencesRepository, mapper);
			var selectStructure = new SelectStructureControl(selectStructureViewModel, isDarkTheme, environment.CadName);

			selectLinearObjectViewModel = new SelectLinearObjectViewModel(categoryRepository, partRepository, conductorRepository, conductorFactory, trenchFactory, cadFacade, cadCommandLine);
			var selectLinearObject = new SelectLinearObjectControl(selectLinearObjectViewModel, isDarkTheme, environment.CadName);

			paletteProps = GetPaletteProperties();
			var elementHost = new ElementHost
			{
				AutoSize = true,
				Dock = System.Windows.Forms.DockStyle.Fill,
				Child = paletteProps
			};

			// Tabs appear in this order: commands, assemblies, cables, properties.
			paletteSet.AddVisual(Res_Strings.palette_commands, paletteCommands);
			paletteSet.AddVisual(Res_Strings.palette_assemblies, selectStructure);
			paletteSet.AddVisual(Res_Strings.palette_cables, selectLinearObject);
			paletteSet.Add(Res_Strings.palette_properties, elementHost);

			paletteSet.StateChanged += PaletteSet_StateChanged;
		}

		/// <summary>
		/// Only Hide and Show change anything. Hiding stops CadObserver from notifying subscribers
		/// and showing turns notification back on; any other state leaves the flag as it is.
		/// </summary>
		private void PaletteSet_StateChanged(object sender, PaletteSetStateEventArgs e)
		{
			switch (e.NewState)
			{
				case StateEventIndex.Hide:
					cadObserver.NotifySubscribers = false;
					break;

				case StateEventIndex.Show:
					cadObserver.NotifySubscribers = true;
					break;
			}
		}

		/// <summary>
		/// Builds the properties panel and attaches a handler to each CadObserver selection and
		/// modification event. Each call attaches a new set of handlers bound to the panel it
		/// returns. The selection handlers keep at most one of the four current view models
		/// non-null: the picked kind gets a newly built view model and the other three are cleared.
		/// "Something else" clears all four and shows the observer's message.
		/// </summary>
		public PaletteProperties GetPaletteProperties()
		{
			var paletteProperties = new PaletteProperties(preferencesRepository.GetPreferences(), environment.CadName);

			cadObserver.StructureSelected += (StructureCadModel structure) =>
			{
				currentStructureVM = GetStructureDrawingViewModel(structure);
				currentConductorVM = null;
				currentTrenchVM = null;
				currentLinearObjVM = null;

				paletteProperties.ShowStructure(currentStructureVM);
			};

			cadObserver.ConductorSelected += conductor =>
			{
				currentStructureVM = null;
				currentConductorVM = GetConductorDrawingViewModel(conductor);
				currentTrenchVM = null;
				currentLinearObjVM = null;

				paletteProperties.ShowConductorObject(currentConductorVM);
			};

			cadObserver.TrenchSelected += trench =>
			{
				currentStructureVM = null;
				currentConductorVM = null;
				currentTrenchVM = GetTrenchDrawingViewModel(trench);
				currentLinearObjVM = null;

				paletteProperties.ShowTrenchObject(currentTrenchVM);
			};

			cadObserver.LinearObjSelected += linearObj =>
			{
				currentStructureVM = null;
				currentConductorVM = null;
				currentTrenchVM = null;
				currentLinearObjVM = GetLinearObjDrawingViewModel(linearObj);

				paletteProperties.ShowLinearObject(currentLinearObjVM);
			};

			cadObserver.SomethingElseSelected += message =>
			{
				currentStructureVM = null;
				currentConductorVM = null;
				currentTrenchVM = null;
				currentLinearObjVM = null;

				paletteProperties.ShowNothing(message);
			};

			// A modification reaches the shown view model only if one of that kind is current and
			// its handle equals the event's handle, ignoring case; for example "2B7" matches
			// "2b7". Edits to other objects are ignored. The three handlers below follow the same
			// rule.
			cadObserver.StructureModified += cadDto =>
			{
				if (currentStructureVM == null) return;
				if (!string.Equals(currentStructureVM.Handle, cadDto.Handle, StringComparison.OrdinalIgnoreCase)) return;
				currentStructureVM.UpdateFromModel(cadDto);
			};

			cadObserver.ConductorModified += cadDto =>
			{
				if (currentConductorVM == null) return;
				if (!string.Equals(currentConductorVM.Handle, cadDto.Handle, StringComparison.OrdinalIgnoreCase)) return;
				currentConductorVM.UpdateFromModel(cadDto);
			};

			cadObserver.TrenchModified += cadDto =>
			{
				if (currentTrenchVM == null) return;
				if (!string.Equals(currentTrenchVM.Handle, cadDto.Handle, StringComparison.OrdinalIgnoreCase)) return;
				currentTrenchVM.UpdateFromModel(cadDto);
			};

			cadObserver.LinearObjModified += cadDto =>
			{
				if (currentLinearObjVM == null) return;
				if (!string.Equals(currentLinearObjVM.Handle, cadDto.Handle, StringComparison.OrdinalIgnoreCase)) return;
				currentLinearObjVM.UpdateFromModel(cadDto);
			};

			return paletteProperties;
		}

		/// <summary>
		/// Wraps the selected structure with a new StructureSpecificator. When the view model
		/// reports a user database change, the assembly picker reloads so its tree shows the
		/// change.
		/// </summary>
		private StructureDrawingViewModel GetStructureDrawingViewModel(StructureCadModel structure)
		{
			var vm = new StructureDrawingViewModel(structure, cadFacade, structureFactory, userDbStructureRepository,
				partFactory, workFactory, standardProjectsRepository,
				objectTypeRepository, dialogService, headingRepository, preferencesRepository,
				new StructureSpecificator(), bomDwgReportGenerator, cultureSwitcher, mapper, copyToMyPartsService);

			vm.UserDbIsChanged += () => selectStructureViewModel.UpdateItems();

			return vm;
		}

		/// <summary>
		/// Each conductor view model gets its own ConductorSpecificator, built from the "conductor"
		/// rounding and the preferences.
		/// </summary>
		private ConductorDrawingViewModel GetConductorDrawingViewModel(ConductorCadModel conductor)
		{
			return new ConductorDrawingViewModel(conductor, partFactory, workFactory, conductorFactory, dialogService,
				new ConductorSpecificator(rounding, preferencesRepository),
				headingRepository, preferencesRepository, cadFacade, cultureSwitcher, copyToMyPartsService);
		}

		/// <summary>
		/// Unlike the other three kinds, the trench view model gets no specificator.
		/// </summary>
		private TrenchDrawingViewModel GetTrenchDrawingViewModel(TrenchCadModel trench)
		{
			return new TrenchDrawingViewModel(trench, partFactory, workFactory, trenchFactory, dialogService,
				headingRepository, preferencesRepository, cadFacade, cultureSwitcher, copyToMyPartsService);
		}

		/// <summary>
		/// The linear-object view model gets a new LinearObjSpecificator and is the only one
		/// besides structures that needs the object-type repository.
		/// </summary>
		private LinearObjDrawingViewModel GetLinearObjDrawingViewModel(LinearObjCadModel linearObj)
		{
			return new LinearObjDrawingViewModel(linearObj, partFactory, workFactory,
				dialogService, new LinearObjSpecificator(),
				headingRepository, preferencesRepository, cadFacade, cultureSwitcher, objectTypeRepository, copyToMyPartsService);
		}

		private readonly CadObserver cadObserver;
		private readonly ICadFacade cadFacade;
		private readonly IPreferencesRepository preferencesRepository;
		private readonly StructureFactory structureFactory;
		private readonly StructureRepository userDbStructureRepository;
		private readonly ConductorFactory conductorFactory;
		private readonly TrenchFactory trenchFactory;
		private readonly StandardProjectsRepository standardProjectsRepository;
		private readonly TreeViewFactory treeViewFactory;
		private readonly CategoryRepository categoryRepository;
		private readonly PartRepository partRepository;
		private readonly ConductorRepository conductorRepository;
		private readonly HeadingRepository headingRepository;
		private readonly PartFactory partFactory;
		private readonly WorkFactory workFactory;
		private readonly IObjectTypeRepository objectTypeRepository;
		private readonly IDialogService dialogService;
		private readonly ICommandLine cadCommandLine;
		private readonly IRounding rounding;
		private readonly BomDwgReportGenerator bomDwgReportGenerator;
		private readonly CultureSwitcher cultureSwitcher;
		private readonly IRuntimeEnvironment environment;
		private readonly IMapper mapper;
		private readonly ICopyToMyPartsService copyToMyPartsService;

		/// <summary>
		/// Backing field for the PaletteSet property; the constructor sets it through
		/// CreatePaletteSet.
		/// </summary>
		private PaletteSet paletteSet;
		/// <summary>
		/// Returns the palette set, building it first if the field is still null, so the toggle and
		/// hide methods always reach a palette.
		/// </summary>
		private PaletteSet PaletteSet
		{
			get
			{
				if (paletteSet == null) CreatePaletteSet();

				return paletteSet;
			}
		}

		private SelectStructureViewModel selectStructureViewModel;
		private SelectLinearObjectViewModel selectLinearObjectViewModel;
		private PaletteCommandsViewModel paletteCommandsVM;
		private StructureDrawingViewModel currentStructureVM;
		private ConductorDrawingViewModel currentConductorVM;
		private TrenchDrawingViewModel currentTrenchVM;
		private LinearObjDrawingViewModel currentLinearObjVM;
		/// <summary>
		/// Properties panel that TogglePaletteSet clears each time the palette is shown.
		/// </summary>
		private PaletteProperties paletteProps;
	}
}
