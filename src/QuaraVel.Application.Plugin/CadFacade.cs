/*
 * Gives the rest of the application drawing operations through ICadFacade by forwarding each call
 * to CADUtils, AutoPlacer, static layer, zoom and highlight helpers, or a report object. Report
 * objects are created anew on each call. The single-pole bill of materials receives the
 * preferences repository, and the crossing report receives the CADUtils instance. Beyond its three
 * injected dependencies, the facade keeps no state of its own.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;

namespace QuaraVel.Application.Plugin
{
    public class CadFacade : ICadFacade
    {
        private readonly CADUtils utils;
        private readonly AutoPlacer autoPlacer;
        private readonly IPreferencesRepository preferencesRepository;

        public CadFacade(CADUtils utils, AutoPlacer autoPlacer, IPreferencesRepository preferencesRepository)
        {
            this.utils = utils;
            this.autoPlacer = autoPlacer;
            this.preferencesRepository = preferencesRepository;
        }

        public void DrawBOMFor1SelectedPole(List<PartForBomDwgDTO> bom)
        {
            // This report is built with the preferences repository, unlike the other reports here,
            // which take no dependency or only CADUtils.
            new BillOfMaterials1PoleReport(preferencesRepository).Draw(bom);
        }

        public void BillOfMaterialsToCad(IEnumerable<BomRowDTO> bom)
        {
            new BillOfMaterialsReport().Draw(bom);
        }

        public List<string> GetBlockNames()
        {
            return utils.GetBlockNamesForPlans();
        }

        public List<string> GetSchemeSymbols()
        {
            return utils.GetBlockNamesForSchemes();
        }

        public int GetLUPREC()
        {
            return utils.GetLUPREC();
        }

        public string ReplaceBlockRefepence(string newBlockName, string handle)
        {
            return utils.ReplaceBlockRefepence(newBlockName, handle);
        }

        public string GetActiveDrawingDirectory()
        {
            // The directory part of the path that CADUtils reports for the active drawing.
            return Path.GetDirectoryName(GetActiveDrawingPath());
        }

        public string GetActiveDrawingPath()
        {
            return utils.GetActiveDrawingPath();
        }

        public void SaveDwgObjectToDwg(ISavableToCAD obj)
        {
            utils.SaveDwgObjectToDwg(obj);
        }

        /// <summary>
        /// Event-handler form: the sender is the object whose data changed.
        /// </summary>
        public void SaveDwgObjectToDwg(object sender, System.EventArgs e)
        {
            // Senders that are not ISavableToCAD, including null, are ignored without error, so
            // any object's change event can be wired to this handler.
            if (sender is ISavableToCAD obj) utils.SaveDwgObjectToDwg(obj);
        }

        public void DrawSupportsSpecification(DataTable dataTable, bool structuresAreGrouped)
        {
            new BillOfMaterialsDividedReport().Draw(dataTable, structuresAreGrouped);
        }

        public void AutomaticPlacementOfPoles(PlacementVariant variant)
        {
            autoPlacer.AutomaticPlacementOfPoles(variant);
        }

        public void InsertLinearObjectToDrawing(ISavableToCAD obj)
        {
            // Linear objects are passed to CADUtils.DrawPolyJig, while structures go through
            // InsertStructure.
            utils.DrawPolyJig(obj);
        }

        public void InsertStructure(StructureCadModel structure)
        {
            utils.InsertStructure(structure);
        }

        public List<string> GetAllLayers()
        {
            return LayerUtils.GetAllLayers();
        }

        public void DrawCrossing(CrossingDTO crossingDTO)
        {
            new CrossingReport(utils).Draw(crossingDTO);
        }

        public void ZoomToEntity(string handle)
        {
            // Both zooming and highlighting use static helpers that identify the entity by its
            // handle string.
            ZoomUtils.ZoomToEntity(handle);
        }

        public void Highligh(string handle)
        {
            HighlightUtils.HighlighSingleObject(handle);
        }

        public void OpenDwgFile(string fileName)
        {
            utils.OpenDwgFile(fileName);
        }
    }
}
