/*
 * Declares the contracts that core code uses to reach the CAD host, its command line, preferences,
 * object type lists, localized table columns and PDF report output, along with two enums. Drawing
 * entities are referred to by string handles: ISavableToCAD carries one, and ICadFacade takes one
 * to zoom to an entity, highlight it or replace its block reference. Objects are saved or inserted
 * by handing an ISavableToCAD, which also exposes an XElement form, to the facade. Only signatures
 * appear, so no shared state or call order is fixed here.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using QuaraVel.Core.Entities.Mech;

namespace QuaraVel.Core.Entities
{
    public enum LocalizationType
    {
        ByLanguage,
        ByLocation,
        /// <summary>
        /// Lang, Location and Default reuse the values of the first two members, so they compare
        /// equal to them, and Enum.ToString on such a value may return any of the names that share
        /// it.
        /// </summary>
        Lang = ByLanguage,
        Location = ByLocation,
        Default = ByLanguage,
        Table,
        ZeroOne
    }

    /// <summary>
    /// Coarse category of a drawing object, exposed through IQuaraVelCadObject alongside the finer
    /// string ObjectType.
    /// </summary>
    public enum GeneralObjectType
    {
        Structure,
        Conductor,
        Trench,
        Unknown
    }

    public interface IRounding
    {
        /// <summary>
        /// Округление
        /// </summary>
        /// <param name="value">Округляемое число</param>
        /// <returns>Округленное число</returns>
        double Round(double value);
    }

    /// <summary>
    /// Only getters are declared, so every path and assembly detail comes from the implementation,
    /// and callers cannot change it through this interface.
    /// </summary>
    public interface IRuntimeEnvironment
    {
        string AssemblyVersion { get; }
        string AssemblyCopyright { get; }
        string AssemblyProduct { get; }
        string CadName { get; }
        string ConfigurationFilePath { get; }
        string ResourcesFolder { get; }
        string MainDbFilePath { get; }
        string MainDbFolder { get; }
        string MainZipDbFilePath { get; }
        string DefaultUserDbFileName { get; }
        string DefaultUserDbFilePath { get; }
        string DefaultBlocksFileName { get; }
        string DefaultBlocksFilePath { get; }
        string ServerFileName { get; }
        string CrossingFilePath { get; }
        string AutomaticPlacementFilePath { get; }

    }

    /// <summary>
    /// Rows are addressed by a default column name; the double and column-name lookups take a
    /// LocalizationType, while the string lookup does not.
    /// </summary>
    public interface ILocalizedDataRowRepository
    {
        string GetLocalizedValueString(DataRow row, string defaultColumnName);
        double GetLocalizedValueDouble(DataRow row, string defaultColumnName, LocalizationType localizationType);
        string TryGetLocalizedColumnName(string defaultColumnName, DataTable table, LocalizationType localizationType);
    }

    /// <summary>
    /// Types are keyed by string id; pole ids can be listed through GetAllPoles or checked one at a
    /// time through IsPole.
    /// </summary>
    public interface ITypesOfObjectsRepository
    {
        TypeOfObject Get(string id);
        IEnumerable<TypeOfObject> GetAll();
        List<string> GetAllPoles();
        bool IsPole(string id);
        List<string> GetAllTypes();
        TypeOfDwgObjectMainDB GetTypeOfDwgObjectMainDB(string idType);
    }
    
    public interface IQuaraVelCadObject
    {
        /// <summary>
        /// This property is typed SLGeneralType, not the GeneralObjectType enum declared above.
        /// </summary>
        SLGeneralType GeneralObjectType { get; }
        string ObjectType { get; set; }
    }

    public interface IPreferencesRepository
    {
        Preferences GetPreferences();
        void SavePreferences(Preferences preferences);
    }

    public interface ICommandLine
    {
        void WriteMessage(string message);
        void WriteText(string message);
        void SendStringToExecute(string command);

    }
        
    public interface ISavableToCAD
    {
        string Handle { get; set; }
        string Name { get; }
        string Number { get; }
        XElement ToXElement();
    }
    
    public interface ICadFacade
    {
        List<string> GetBlockNames();
        List<string> GetSchemeSymbols();
        void ZoomToEntity(string handle);
        void Highligh(string handle);
        string ReplaceBlockRefepence(string newBlockName, string handle);
        int GetLUPREC();
        string GetActiveDrawingDirectory();

        void DrawBOMFor1SelectedPole(List<PartForBomDwgDTO> bom);
        void BillOfMaterialsToCad(IEnumerable<BomRowDTO> bom);

        void SaveDwgObjectToDwg(ISavableToCAD obj);
        /// <summary>
        /// This overload matches the EventHandler signature, so it can be subscribed directly to an
        /// event.
        /// </summary>
        void SaveDwgObjectToDwg(object sender, System.EventArgs e);
        void DrawSupportsSpecification(DataTable dataTable, bool structuresAreGrouped);
        void AutomaticPlacementOfPoles(PlacementVariant viewModel);
        void InsertLinearObjectToDrawing(ISavableToCAD obj);
        void InsertStructure(StructureCadModel structure);
        List<string> GetAllLayers();
        void DrawCrossing(CrossingDTO crossingDTO);
    }
    
    public interface IMechPdfPrinter
    {
        void Save(string filename);
        void Write(IntermediatePole pole);
        void Write(LineEnvironment env);
        void Write(string txt);
        void Write(Variant variant, LineEnvironment env);
        void WriteHeader(string txt, int level);
        void WriteLn(string txt);
        void WriteConductorResultsTable(Result result);
        void WriteSagsTable(List<Result> results, LineEnvironment climat, bool writeSags);
        void WriteSpansTable(List<System.Tuple<string, double[,], double[,], double[,]>> results, string poleName, double poleH1);
        /// <summary>
        /// Calling this without an argument adds a portrait section.
        /// </summary>
        void AddSection(bool portrait = true);
    }
}
