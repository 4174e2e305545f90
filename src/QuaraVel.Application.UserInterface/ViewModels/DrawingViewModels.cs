/*
 * Wraps the object selected in the drawing in one view model per kind: structure, conductor,
 * trench and linear object. Each constructor passes its CAD model to the base. Each
 * UpdateFromModel swaps in a newer model of the same kind through the base's Update, which raises
 * a change notice for Model so bound views re-read it. Handle is read from whatever Model holds at
 * the moment.
 */
using System;
using QuaraVel.Application.Services;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using UserDbRepos = QuaraVel.Infrastructure.DataAccess.UserDbRepos;

namespace QuaraVel.Application.UserInterface.ViewModels
{
    /// <summary>
    /// The object selected in the drawing, for the palette's properties tab.
    /// </summary>
    public abstract class DrawingViewModel : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// Sets Model without a notice, since no view is bound while the object is still being
        /// built.
        /// </summary>
        protected DrawingViewModel(ISavableToCAD model) { Model = model; }

        /// <summary>The object's data as the drawing holds it.</summary>
        public ISavableToCAD Model { get; private set; }

        /// <summary>
        /// Computed from Model on each read; Update raises no separate notice under this name.
        /// </summary>
        public string Handle => Model.Handle;

        /// <summary>
        /// Protected so that each subclass only lets through its own model type, via its typed
        /// UpdateFromModel.
        /// </summary>
        protected void Update(ISavableToCAD model)
        {
            Model = model;
            OnPropertyChanged(nameof(Model));
        }
    }

    /// <summary>
    /// The structure case; only the structure itself goes to the base.
    /// </summary>
    public class StructureDrawingViewModel : DrawingViewModel
    {
        public StructureDrawingViewModel(StructureCadModel structure, ICadFacade cadFacade, StructureFactory structureFactory,
            UserDbRepos.StructureRepository userDbStructureRepository, PartFactory partFactory, WorkFactory workFactory,
            StandardProjectsRepository standardProjectsRepository, IObjectTypeRepository objectTypeRepository, IDialogService dialogService,
            HeadingRepository headingRepository, IPreferencesRepository preferencesRepository,
            StructureSpecificator structureSpecificator, BomDwgReportGenerator bomDwgReportGenerator, CultureSwitcher cultureSwitcher,
            IMapper mapper, ICopyToMyPartsService copyToMyPartsService) : base(structure) { }

        /// <summary>
        /// For a change of the user's structures; this tab only shows the data, so nothing raises
        /// it yet.
        /// </summary>
        public event Action UserDbIsChanged;

        /// <summary>
        /// Accepts only a StructureCadModel, so this view model never ends up holding another kind
        /// of object.
        /// </summary>
        public void UpdateFromModel(StructureCadModel structure) => Update(structure);
    }

    public class ConductorDrawingViewModel : DrawingViewModel
    {
        public ConductorDrawingViewModel(ConductorCadModel conductor, PartFactory partFactory, WorkFactory workFactory,
            ConductorFactory conductorFactory, IDialogService dialogService,
            ConductorSpecificator conductorSpecificator, HeadingRepository headingRepository, IPreferencesRepository preferencesRepository,
            ICadFacade cadFacade, CultureSwitcher cultureSwitcher, ICopyToMyPartsService copyToMyPartsService) : base(conductor) { }

        /// <summary>
        /// Same as the structure case, typed to ConductorCadModel.
        /// </summary>
        public void UpdateFromModel(ConductorCadModel conductor) => Update(conductor);
    }

    public class TrenchDrawingViewModel : DrawingViewModel
    {
        public TrenchDrawingViewModel(TrenchCadModel trench, PartFactory partFactory, WorkFactory workFactory,
            TrenchFactory trenchFactory, IDialogService dialogService,
            HeadingRepository headingRepository, IPreferencesRepository preferencesRepository, ICadFacade cadFacade,
            CultureSwitcher cultureSwitcher, ICopyToMyPartsService copyToMyPartsService) : base(trench) { }

        /// <summary>
        /// Typed to TrenchCadModel.
        /// </summary>
        public void UpdateFromModel(TrenchCadModel trench) => Update(trench);
    }

    public class LinearObjDrawingViewModel : DrawingViewModel
    {
        public LinearObjDrawingViewModel(LinearObjCadModel linearObj, PartFactory partFactory, WorkFactory workFactory,
            IDialogService dialogService, LinearObjSpecificator linearObjSpecificator,
            HeadingRepository headingRepository, IPreferencesRepository preferencesRepository, ICadFacade cadFacade,
            CultureSwitcher cultureSwitcher, IObjectTypeRepository objectTypeRepository, ICopyToMyPartsService copyToMyPartsService)
            : base(linearObj) { }

        /// <summary>
        /// Typed to LinearObjCadModel.
        /// </summary>
        public void UpdateFromModel(LinearObjCadModel linearObj) => Update(linearObj);
    }
}
