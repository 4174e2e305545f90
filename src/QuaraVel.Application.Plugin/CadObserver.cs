using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using QuaraVel.Core.Entities;
using QuaraVel.Resources;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin
{
    /// <summary>
    /// Watches the drawings for the palette: the pickfirst selection (one object of the add-in is
    /// reported with its model), the add-in's objects a command modified (reported once the editor
    /// is idle again, when they can be read) and the quiescent state. Selections and modifications
    /// are reported only while NotifySubscribers is on, that is while the palette is shown.
    /// </summary>
    public class CadObserver
    {
        private readonly CADUtils cadUtils;
        private readonly FactoryCAD factoryCAD;
        private readonly HashSet<Document> watched = new HashSet<Document>();
        private readonly HashSet<ObjectId> modified = new HashSet<ObjectId>();

        public event Action ActiveDocumentIsNull;
        public event Action LeavingQuiescentState;
        public event Action EnteringQuiescentState;
        public event Action<StructureCadModel> StructureSelected;
        public event Action<ConductorCadModel> ConductorSelected;
        public event Action<TrenchCadModel> TrenchSelected;
        public event Action<LinearObjCadModel> LinearObjSelected;
        public event Action<string> SomethingElseSelected;
        public event Action<StructureCadModel> StructureModified;
        public event Action<ConductorCadModel> ConductorModified;
        public event Action<TrenchCadModel> TrenchModified;
        public event Action<LinearObjCadModel> LinearObjModified;

        public bool NotifySubscribers { get; set; }

        public CadObserver(CADUtils cadUtils, FactoryCAD factoryCAD)
        {
            this.cadUtils = cadUtils;
            this.factoryCAD = factoryCAD;
            var documents = AcadApp.DocumentManager;
            documents.DocumentActivated += (s, e) => Watch(e.Document);
            documents.DocumentToBeDestroyed += (s, e) =>
            {
                watched.Remove(e.Document);
                // The last drawing is closing: no document stays active.
                if (documents.Count == 1) ActiveDocumentIsNull?.Invoke();
            };
            foreach (Document document in documents) Watch(document);
        }

        private void Watch(Document document)
        {
            if (!watched.Add(document)) return;
            document.ImpliedSelectionChanged += (s, e) => Guarded(() => { if (NotifySubscribers) SelectionChanged(document); });
            document.Database.ObjectModified += (s, e) => { if (NotifySubscribers && e.DBObject is Entity) modified.Add(e.DBObject.ObjectId); };
            document.Editor.LeavingQuiescentState += (s, e) => LeavingQuiescentState?.Invoke();
            document.Editor.EnteringQuiescentState += (s, e) => Guarded(() => { ReportModified(); EnteringQuiescentState?.Invoke(); });
        }

        private void SelectionChanged(Document document)
        {
            var selection = document.Editor.SelectImplied();
            var ids = selection.Status == PromptStatus.OK ? selection.Value.GetObjectIds() : new ObjectId[0];
            if (ids.Length != 1)
                SomethingElseSelected?.Invoke(ids.Length == 0 ? Res_Strings.ed_NoObjectsSelected : Res_Strings.mess_TooManyObjectsSelected);
            else if (!Report(ids[0], StructureSelected, ConductorSelected, TrenchSelected, LinearObjSelected))
                SomethingElseSelected?.Invoke(Res_Strings.mess_ThisObjectHasNoAddData);
        }

        private void ReportModified()
        {
            var ids = modified.Where(id => !id.IsErased).ToList();
            modified.Clear();
            foreach (var id in ids) Report(id, StructureModified, ConductorModified, TrenchModified, LinearObjModified);
        }

        /// <summary>
        /// Hands the model of an object of the add-in to the handler of its kind; false for any
        /// other object.
        /// </summary>
        private bool Report(ObjectId id, Action<StructureCadModel> structure, Action<ConductorCadModel> conductor,
            Action<TrenchCadModel> trench, Action<LinearObjCadModel> linearObj)
        {
            switch (cadUtils.GetTypesFromCADEntity(id).type)
            {
                case SLGeneralType.Structure: structure?.Invoke(factoryCAD.CreateStructureCadModel(id)); return true;
                case SLGeneralType.Conductor: conductor?.Invoke(factoryCAD.CreateConductorCadModel(id)); return true;
                case SLGeneralType.Trench: trench?.Invoke(factoryCAD.CreateTrenchCadModel(id)); return true;
                case SLGeneralType.LinearObj: linearObj?.Invoke(factoryCAD.CreateLinearObjCadModel(id)); return true;
                default: return false;
            }
        }

        /// <summary>
        /// The host raises these events: a failure is logged, never thrown into it.
        /// </summary>
        private static void Guarded(Action action)
        {
            try { action(); }
            catch (Exception e) { Logger.GetLogger().Error(e, "Palette update failed"); }
        }
    }
}
