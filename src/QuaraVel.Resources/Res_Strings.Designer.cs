namespace QuaraVel.Resources {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Res_Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Res_Strings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuaraVel.Resources.Res_Strings", typeof(Res_Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   подстановок ресурсов с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string aboutWindow_License {
            get {
                return ResourceManager.GetString("aboutWindow_License", resourceCulture);
            }
        }
        
        public static string aboutWindow_Mail {
            get {
                return ResourceManager.GetString("aboutWindow_Mail", resourceCulture);
            }
        }
        
        public static string aboutWindow_Plugin {
            get {
                return ResourceManager.GetString("aboutWindow_Plugin", resourceCulture);
            }
        }
        
        public static string aboutWindow_Questions {
            get {
                return ResourceManager.GetString("aboutWindow_Questions", resourceCulture);
            }
        }
        
        public static string aboutWindow_Site {
            get {
                return ResourceManager.GetString("aboutWindow_Site", resourceCulture);
            }
        }
        
        public static string aboutWindow_Title {
            get {
                return ResourceManager.GetString("aboutWindow_Title", resourceCulture);
            }
        }
        
        public static string add {
            get {
                return ResourceManager.GetString("add", resourceCulture);
            }
        }
        
        public static string ap_Anchor {
            get {
                return ResourceManager.GetString("ap_Anchor", resourceCulture);
            }
        }
        
        public static string ap_AngAncAngleError {
            get {
                return ResourceManager.GetString("ap_AngAncAngleError", resourceCulture);
            }
        }
        
        public static string ap_AngleError {
            get {
                return ResourceManager.GetString("ap_AngleError", resourceCulture);
            }
        }
        
        public static string ap_AngularAnchor {
            get {
                return ResourceManager.GetString("ap_AngularAnchor", resourceCulture);
            }
        }
        
        public static string ap_AngularIntermediate {
            get {
                return ResourceManager.GetString("ap_AngularIntermediate", resourceCulture);
            }
        }
        
        public static string ap_DeadEnd {
            get {
                return ResourceManager.GetString("ap_DeadEnd", resourceCulture);
            }
        }
        
        public static string ap_DimensionLineDistance {
            get {
                return ResourceManager.GetString("ap_DimensionLineDistance", resourceCulture);
            }
        }
        
        public static string ap_DrawDimensions {
            get {
                return ResourceManager.GetString("ap_DrawDimensions", resourceCulture);
            }
        }
        
        public static string ap_Empty {
            get {
                return ResourceManager.GetString("ap_Empty", resourceCulture);
            }
        }
        
        public static string ap_FirstPoleNumber {
            get {
                return ResourceManager.GetString("ap_FirstPoleNumber", resourceCulture);
            }
        }
        
        public static string ap_From {
            get {
                return ResourceManager.GetString("ap_From", resourceCulture);
            }
        }
        
        public static string ap_Intermediate {
            get {
                return ResourceManager.GetString("ap_Intermediate", resourceCulture);
            }
        }
        
        public static string ap_IntSpanIsNotTheBiggest {
            get {
                return ResourceManager.GetString("ap_IntSpanIsNotTheBiggest", resourceCulture);
            }
        }
        
        public static string ap_LimitSegmentLength {
            get {
                return ResourceManager.GetString("ap_LimitSegmentLength", resourceCulture);
            }
        }
        
        public static string ap_Mark {
            get {
                return ResourceManager.GetString("ap_Mark", resourceCulture);
            }
        }
        
        public static string ap_MaxSpan {
            get {
                return ResourceManager.GetString("ap_MaxSpan", resourceCulture);
            }
        }
        
        public static string ap_Name {
            get {
                return ResourceManager.GetString("ap_Name", resourceCulture);
            }
        }
        
        public static string ap_NotSelected {
            get {
                return ResourceManager.GetString("ap_NotSelected", resourceCulture);
            }
        }
        
        public static string ap_Options {
            get {
                return ResourceManager.GetString("ap_Options", resourceCulture);
            }
        }
        
        public static string ap_PlacePoleAtTheEnd {
            get {
                return ResourceManager.GetString("ap_PlacePoleAtTheEnd", resourceCulture);
            }
        }
        
        public static string ap_PlacePoleAtTheStart {
            get {
                return ResourceManager.GetString("ap_PlacePoleAtTheStart", resourceCulture);
            }
        }
        
        public static string ap_PointsCoincide {
            get {
                return ResourceManager.GetString("ap_PointsCoincide", resourceCulture);
            }
        }
        
        public static string ap_Postfix {
            get {
                return ResourceManager.GetString("ap_Postfix", resourceCulture);
            }
        }
        
        public static string ap_PrefereIntegerSpans {
            get {
                return ResourceManager.GetString("ap_PrefereIntegerSpans", resourceCulture);
            }
        }
        
        public static string ap_PrefereIntegerSpansToolTip {
            get {
                return ResourceManager.GetString("ap_PrefereIntegerSpansToolTip", resourceCulture);
            }
        }
        
        public static string ap_Prefix {
            get {
                return ResourceManager.GetString("ap_Prefix", resourceCulture);
            }
        }
        
        public static string ap_RotationAngle {
            get {
                return ResourceManager.GetString("ap_RotationAngle", resourceCulture);
            }
        }
        
        public static string ap_Select {
            get {
                return ResourceManager.GetString("ap_Select", resourceCulture);
            }
        }
        
        public static string ap_SpanCanNotExceed {
            get {
                return ResourceManager.GetString("ap_SpanCanNotExceed", resourceCulture);
            }
        }
        
        public static string ap_SpanMustBePositive {
            get {
                return ResourceManager.GetString("ap_SpanMustBePositive", resourceCulture);
            }
        }
        
        public static string ap_StraightenBulges {
            get {
                return ResourceManager.GetString("ap_StraightenBulges", resourceCulture);
            }
        }
        
        public static string ap_Title {
            get {
                return ResourceManager.GetString("ap_Title", resourceCulture);
            }
        }
        
        public static string ap_To {
            get {
                return ResourceManager.GetString("ap_To", resourceCulture);
            }
        }
        
        public static string ap_TooBigRotationAngle {
            get {
                return ResourceManager.GetString("ap_TooBigRotationAngle", resourceCulture);
            }
        }
        
        public static string ap_TypeOfPole {
            get {
                return ResourceManager.GetString("ap_TypeOfPole", resourceCulture);
            }
        }
        
        public static string ap_UnknownPolylineTtype {
            get {
                return ResourceManager.GetString("ap_UnknownPolylineTtype", resourceCulture);
            }
        }
        
        public static string ap_Variant {
            get {
                return ResourceManager.GetString("ap_Variant", resourceCulture);
            }
        }
        
        public static string ap_VertexIsAnchorPole {
            get {
                return ResourceManager.GetString("ap_VertexIsAnchorPole", resourceCulture);
            }
        }
        
        public static string ap_VerticesCoincide {
            get {
                return ResourceManager.GetString("ap_VerticesCoincide", resourceCulture);
            }
        }
        
        public static string app_title {
            get {
                return ResourceManager.GetString("app_title", resourceCulture);
            }
        }
        
        public static string BOM {
            get {
                return ResourceManager.GetString("BOM", resourceCulture);
            }
        }
        
        public static string BomWin_Close {
            get {
                return ResourceManager.GetString("BomWin_Close", resourceCulture);
            }
        }
        
        public static string BomWin_Export {
            get {
                return ResourceManager.GetString("BomWin_Export", resourceCulture);
            }
        }
        
        public static string BomWin_ExportToDWG {
            get {
                return ResourceManager.GetString("BomWin_ExportToDWG", resourceCulture);
            }
        }
        
        public static string BomWin_ExportToExcel {
            get {
                return ResourceManager.GetString("BomWin_ExportToExcel", resourceCulture);
            }
        }
        
        public static string BomWin_ExportToExcelPrices {
            get {
                return ResourceManager.GetString("BomWin_ExportToExcelPrices", resourceCulture);
            }
        }
        
        public static string BomWin_ExportToOdt {
            get {
                return ResourceManager.GetString("BomWin_ExportToOdt", resourceCulture);
            }
        }
        
        public static string BomWin_Group {
            get {
                return ResourceManager.GetString("BomWin_Group", resourceCulture);
            }
        }
        
        public static string BomWin_ShowPrices {
            get {
                return ResourceManager.GetString("BomWin_ShowPrices", resourceCulture);
            }
        }
        
        public static string BomWin_StartNumbering {
            get {
                return ResourceManager.GetString("BomWin_StartNumbering", resourceCulture);
            }
        }
        
        public static string BomWin_Title {
            get {
                return ResourceManager.GetString("BomWin_Title", resourceCulture);
            }
        }
        
        public static string btn_Cancel {
            get {
                return ResourceManager.GetString("btn_Cancel", resourceCulture);
            }
        }
        
        public static string btn_ChangeBlock_text {
            get {
                return ResourceManager.GetString("btn_ChangeBlock_text", resourceCulture);
            }
        }
        
        public static string btn_ChangeBlock_tooltip {
            get {
                return ResourceManager.GetString("btn_ChangeBlock_tooltip", resourceCulture);
            }
        }
        
        public static string btn_changeWire_tooltip {
            get {
                return ResourceManager.GetString("btn_changeWire_tooltip", resourceCulture);
            }
        }
        
        public static string btn_dwg_text {
            get {
                return ResourceManager.GetString("btn_dwg_text", resourceCulture);
            }
        }
        
        public static string btn_dwg_tooltip {
            get {
                return ResourceManager.GetString("btn_dwg_tooltip", resourceCulture);
            }
        }
        
        public static string btn_Ok {
            get {
                return ResourceManager.GetString("btn_Ok", resourceCulture);
            }
        }
        
        public static string btn_save_text {
            get {
                return ResourceManager.GetString("btn_save_text", resourceCulture);
            }
        }
        
        public static string btn_save_tooltip {
            get {
                return ResourceManager.GetString("btn_save_tooltip", resourceCulture);
            }
        }
        
        public static string cablesWires {
            get {
                return ResourceManager.GetString("cablesWires", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string cds_label {
            get {
                return ResourceManager.GetString("cds_label", resourceCulture);
            }
        }
        
        public static string cds_windowHeader {
            get {
                return ResourceManager.GetString("cds_windowHeader", resourceCulture);
            }
        }
        
        public static string changesSaved {
            get {
                return ResourceManager.GetString("changesSaved", resourceCulture);
            }
        }
        
        public static string cmd_About {
            get {
                return ResourceManager.GetString("cmd_About", resourceCulture);
            }
        }
        
        public static string cmd_AboutToolTip {
            get {
                return ResourceManager.GetString("cmd_AboutToolTip", resourceCulture);
            }
        }
        
        public static string cmd_AutoPlacement {
            get {
                return ResourceManager.GetString("cmd_AutoPlacement", resourceCulture);
            }
        }
        
        public static string cmd_AutoPlacementToolTip {
            get {
                return ResourceManager.GetString("cmd_AutoPlacementToolTip", resourceCulture);
            }
        }
        
        public static string cmd_BillOfMaterials {
            get {
                return ResourceManager.GetString("cmd_BillOfMaterials", resourceCulture);
            }
        }
        
        public static string cmd_BillOfMaterialsToolTip {
            get {
                return ResourceManager.GetString("cmd_BillOfMaterialsToolTip", resourceCulture);
            }
        }
        
        public static string cmd_BillOfWork {
            get {
                return ResourceManager.GetString("cmd_BillOfWork", resourceCulture);
            }
        }
        
        public static string cmd_BillOfWorkToolTip {
            get {
                return ResourceManager.GetString("cmd_BillOfWorkToolTip", resourceCulture);
            }
        }
        
        public static string cmd_Coordinates {
            get {
                return ResourceManager.GetString("cmd_Coordinates", resourceCulture);
            }
        }
        
        public static string cmd_CoordinatesToolTip {
            get {
                return ResourceManager.GetString("cmd_CoordinatesToolTip", resourceCulture);
            }
        }
        
        public static string cmd_Crossing {
            get {
                return ResourceManager.GetString("cmd_Crossing", resourceCulture);
            }
        }
        
        public static string cmd_CrossingToolTip {
            get {
                return ResourceManager.GetString("cmd_CrossingToolTip", resourceCulture);
            }
        }
        
        public static string cmd_DeleteData {
            get {
                return ResourceManager.GetString("cmd_DeleteData", resourceCulture);
            }
        }
        
        public static string cmd_DeleteDataToolTip {
            get {
                return ResourceManager.GetString("cmd_DeleteDataToolTip", resourceCulture);
            }
        }
        
        public static string cmd_DrawDimensions {
            get {
                return ResourceManager.GetString("cmd_DrawDimensions", resourceCulture);
            }
        }
        
        public static string cmd_DrawDimensionsToolTip {
            get {
                return ResourceManager.GetString("cmd_DrawDimensionsToolTip", resourceCulture);
            }
        }
        
        public static string cmd_EditUserDB {
            get {
                return ResourceManager.GetString("cmd_EditUserDB", resourceCulture);
            }
        }
        
        public static string cmd_EditUserDBToolTip {
            get {
                return ResourceManager.GetString("cmd_EditUserDBToolTip", resourceCulture);
            }
        }
        
        public static string cmd_GroupEditor {
            get {
                return ResourceManager.GetString("cmd_GroupEditor", resourceCulture);
            }
        }
        
        public static string cmd_GroupEditorToolTip {
            get {
                return ResourceManager.GetString("cmd_GroupEditorToolTip", resourceCulture);
            }
        }
        
        public static string cmd_Help {
            get {
                return ResourceManager.GetString("cmd_Help", resourceCulture);
            }
        }
        
        public static string cmd_HelpToolTip {
            get {
                return ResourceManager.GetString("cmd_HelpToolTip", resourceCulture);
            }
        }
        
        public static string cmd_ImportUserDataBase {
            get {
                return ResourceManager.GetString("cmd_ImportUserDataBase", resourceCulture);
            }
        }
        
        public static string cmd_ImportUserDataBaseToolTip {
            get {
                return ResourceManager.GetString("cmd_ImportUserDataBaseToolTip", resourceCulture);
            }
        }
        
        public static string cmd_LineScheme {
            get {
                return ResourceManager.GetString("cmd_LineScheme", resourceCulture);
            }
        }
        
        public static string cmd_LineSchemeToolTip {
            get {
                return ResourceManager.GetString("cmd_LineSchemeToolTip", resourceCulture);
            }
        }
        
        public static string cmd_ListOfCables {
            get {
                return ResourceManager.GetString("cmd_ListOfCables", resourceCulture);
            }
        }
        
        public static string cmd_ListOfCablesToolTip {
            get {
                return ResourceManager.GetString("cmd_ListOfCablesToolTip", resourceCulture);
            }
        }
        
        public static string cmd_ListOfPoles {
            get {
                return ResourceManager.GetString("cmd_ListOfPoles", resourceCulture);
            }
        }
        
        public static string cmd_ListOfPolesToolTip {
            get {
                return ResourceManager.GetString("cmd_ListOfPolesToolTip", resourceCulture);
            }
        }
        
        public static string cmd_ListOfTrenches {
            get {
                return ResourceManager.GetString("cmd_ListOfTrenches", resourceCulture);
            }
        }
        
        public static string cmd_ListOfTrenchesToolTip {
            get {
                return ResourceManager.GetString("cmd_ListOfTrenchesToolTip", resourceCulture);
            }
        }
        
        public static string cmd_MakeBom3 {
            get {
                return ResourceManager.GetString("cmd_MakeBom3", resourceCulture);
            }
        }
        
        public static string cmd_MakeBom3ToolTip {
            get {
                return ResourceManager.GetString("cmd_MakeBom3ToolTip", resourceCulture);
            }
        }
        
        public static string cmd_MatchProperties {
            get {
                return ResourceManager.GetString("cmd_MatchProperties", resourceCulture);
            }
        }
        
        public static string cmd_MatchPropertiesToolTip {
            get {
                return ResourceManager.GetString("cmd_MatchPropertiesToolTip", resourceCulture);
            }
        }
        
        public static string cmd_MechCalc {
            get {
                return ResourceManager.GetString("cmd_MechCalc", resourceCulture);
            }
        }
        
        public static string cmd_MechCalcToolTip {
            get {
                return ResourceManager.GetString("cmd_MechCalcToolTip", resourceCulture);
            }
        }
        
        public static string cmd_MultiLeader {
            get {
                return ResourceManager.GetString("cmd_MultiLeader", resourceCulture);
            }
        }
        
        public static string cmd_MultiLeaderToolTip {
            get {
                return ResourceManager.GetString("cmd_MultiLeaderToolTip", resourceCulture);
            }
        }
        
        public static string cmd_Renumber {
            get {
                return ResourceManager.GetString("cmd_Renumber", resourceCulture);
            }
        }
        
        public static string cmd_RenumberToolTip {
            get {
                return ResourceManager.GetString("cmd_RenumberToolTip", resourceCulture);
            }
        }
        
        public static string cmd_RestrictedArea {
            get {
                return ResourceManager.GetString("cmd_RestrictedArea", resourceCulture);
            }
        }
        
        public static string cmd_RestrictedAreaToolTip {
            get {
                return ResourceManager.GetString("cmd_RestrictedAreaToolTip", resourceCulture);
            }
        }
        
        public static string cmd_Settings {
            get {
                return ResourceManager.GetString("cmd_Settings", resourceCulture);
            }
        }
        
        public static string cmd_SettingsToolTip {
            get {
                return ResourceManager.GetString("cmd_SettingsToolTip", resourceCulture);
            }
        }
        
        public static string cmd_ShowPartsAndWorks {
            get {
                return ResourceManager.GetString("cmd_ShowPartsAndWorks", resourceCulture);
            }
        }
        
        public static string cmd_ShowPartsAndWorksToolTip {
            get {
                return ResourceManager.GetString("cmd_ShowPartsAndWorksToolTip", resourceCulture);
            }
        }
        
        public static string cmd_TrenchesWorkScope {
            get {
                return ResourceManager.GetString("cmd_TrenchesWorkScope", resourceCulture);
            }
        }
        
        public static string cmd_TrenchesWorkScopeToolTip {
            get {
                return ResourceManager.GetString("cmd_TrenchesWorkScopeToolTip", resourceCulture);
            }
        }
        
        public static string comboCol_HeaderText {
            get {
                return ResourceManager.GetString("comboCol_HeaderText", resourceCulture);
            }
        }
        
        public static string coordinate_X {
            get {
                return ResourceManager.GetString("coordinate_X", resourceCulture);
            }
        }
        
        public static string coordinate_Y {
            get {
                return ResourceManager.GetString("coordinate_Y", resourceCulture);
            }
        }
        
        public static string coordinates {
            get {
                return ResourceManager.GetString("coordinates", resourceCulture);
            }
        }
        
        public static string cr_at67_gusty_wind {
            get {
                return ResourceManager.GetString("cr_at67_gusty_wind", resourceCulture);
            }
        }
        
        public static string cr_BottomWireMarks {
            get {
                return ResourceManager.GetString("cr_BottomWireMarks", resourceCulture);
            }
        }
        
        public static string cr_clearance {
            get {
                return ResourceManager.GetString("cr_clearance", resourceCulture);
            }
        }
        
        public static string cr_clearance_tooltip {
            get {
                return ResourceManager.GetString("cr_clearance_tooltip", resourceCulture);
            }
        }
        
        public static string cr_crossingN {
            get {
                return ResourceManager.GetString("cr_crossingN", resourceCulture);
            }
        }
        
        public static string cr_crossingNumber {
            get {
                return ResourceManager.GetString("cr_crossingNumber", resourceCulture);
            }
        }
        
        public static string cr_Distance {
            get {
                return ResourceManager.GetString("cr_Distance", resourceCulture);
            }
        }
        
        public static string cr_distanceToPole1Error {
            get {
                return ResourceManager.GetString("cr_distanceToPole1Error", resourceCulture);
            }
        }
        
        public static string cr_fromProject {
            get {
                return ResourceManager.GetString("cr_fromProject", resourceCulture);
            }
        }
        
        public static string cr_InstallationMarks {
            get {
                return ResourceManager.GetString("cr_InstallationMarks", resourceCulture);
            }
        }
        
        public static string cr_invalidInput {
            get {
                return ResourceManager.GetString("cr_invalidInput", resourceCulture);
            }
        }
        
        public static string cr_middleSag_tooltip {
            get {
                return ResourceManager.GetString("cr_middleSag_tooltip", resourceCulture);
            }
        }
        
        public static string cr_Number {
            get {
                return ResourceManager.GetString("cr_Number", resourceCulture);
            }
        }
        
        public static string cr_ofCrossedStructure {
            get {
                return ResourceManager.GetString("cr_ofCrossedStructure", resourceCulture);
            }
        }
        
        public static string cr_Outline {
            get {
                return ResourceManager.GetString("cr_Outline", resourceCulture);
            }
        }
        
        public static string cr_poleN {
            get {
                return ResourceManager.GetString("cr_poleN", resourceCulture);
            }
        }
        
        public static string cr_poleNumber {
            get {
                return ResourceManager.GetString("cr_poleNumber", resourceCulture);
            }
        }
        
        public static string cr_preliminaryResults {
            get {
                return ResourceManager.GetString("cr_preliminaryResults", resourceCulture);
            }
        }
        
        public static string cr_ProfileMarks {
            get {
                return ResourceManager.GetString("cr_ProfileMarks", resourceCulture);
            }
        }
        
        public static string cr_PUE {
            get {
                return ResourceManager.GetString("cr_PUE", resourceCulture);
            }
        }
        
        public static string cr_sag {
            get {
                return ResourceManager.GetString("cr_sag", resourceCulture);
            }
        }
        
        public static string cr_sagMid {
            get {
                return ResourceManager.GetString("cr_sagMid", resourceCulture);
            }
        }
        
        public static string cr_Spanlength {
            get {
                return ResourceManager.GetString("cr_Spanlength", resourceCulture);
            }
        }
        
        public static string cr_spanLengthError {
            get {
                return ResourceManager.GetString("cr_spanLengthError", resourceCulture);
            }
        }
        
        public static string cr_TopMarker {
            get {
                return ResourceManager.GetString("cr_TopMarker", resourceCulture);
            }
        }
        
        public static string cr_windowHeader {
            get {
                return ResourceManager.GetString("cr_windowHeader", resourceCulture);
            }
        }
        
        public static string cr_wireDeflect {
            get {
                return ResourceManager.GetString("cr_wireDeflect", resourceCulture);
            }
        }
        
        public static string cr_wireHeigth1_tooltip {
            get {
                return ResourceManager.GetString("cr_wireHeigth1_tooltip", resourceCulture);
            }
        }
        
        public static string cr_wireHeigth2_tooltip {
            get {
                return ResourceManager.GetString("cr_wireHeigth2_tooltip", resourceCulture);
            }
        }
        
        public static string crossing_numberLbl {
            get {
                return ResourceManager.GetString("crossing_numberLbl", resourceCulture);
            }
        }
        
        public static string dataSuccessfullyDeleted {
            get {
                return ResourceManager.GetString("dataSuccessfullyDeleted", resourceCulture);
            }
        }
        
        public static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        public static string deleteXData {
            get {
                return ResourceManager.GetString("deleteXData", resourceCulture);
            }
        }
        
        public static string dim_AngleTolerance {
            get {
                return ResourceManager.GetString("dim_AngleTolerance", resourceCulture);
            }
        }
        
        public static string dim_BlockToLineTolerance {
            get {
                return ResourceManager.GetString("dim_BlockToLineTolerance", resourceCulture);
            }
        }
        
        public static string dim_Options {
            get {
                return ResourceManager.GetString("dim_Options", resourceCulture);
            }
        }
        
        public static string dim_PolesOnly {
            get {
                return ResourceManager.GetString("dim_PolesOnly", resourceCulture);
            }
        }
        
        public static string dim_SelectFlatPolyline {
            get {
                return ResourceManager.GetString("dim_SelectFlatPolyline", resourceCulture);
            }
        }
        
        public static string displayingParts {
            get {
                return ResourceManager.GetString("displayingParts", resourceCulture);
            }
        }
        
        public static string distance_to_pole1_m {
            get {
                return ResourceManager.GetString("distance_to_pole1_m", resourceCulture);
            }
        }
        
        public static string dontForgetAboutUnits {
            get {
                return ResourceManager.GetString("dontForgetAboutUnits", resourceCulture);
            }
        }
        
        public static string Drawing {
            get {
                return ResourceManager.GetString("Drawing", resourceCulture);
            }
        }
        
        public static string ed_AllPolyline {
            get {
                return ResourceManager.GetString("ed_AllPolyline", resourceCulture);
            }
        }
        
        public static string ed_Arc {
            get {
                return ResourceManager.GetString("ed_Arc", resourceCulture);
            }
        }
        
        public static string ed_ArcUndo {
            get {
                return ResourceManager.GetString("ed_ArcUndo", resourceCulture);
            }
        }
        
        public static string ed_BlockNameIsTaken {
            get {
                return ResourceManager.GetString("ed_BlockNameIsTaken", resourceCulture);
            }
        }
        
        public static string ed_blockNotFound {
            get {
                return ResourceManager.GetString("ed_blockNotFound", resourceCulture);
            }
        }
        
        public static string ed_BomOption {
            get {
                return ResourceManager.GetString("ed_BomOption", resourceCulture);
            }
        }
        
        public static string ed_checkUpdates {
            get {
                return ResourceManager.GetString("ed_checkUpdates", resourceCulture);
            }
        }
        
        public static string ed_ChooseCrossingPoint {
            get {
                return ResourceManager.GetString("ed_ChooseCrossingPoint", resourceCulture);
            }
        }
        
        public static string ed_ChooseEndPoint {
            get {
                return ResourceManager.GetString("ed_ChooseEndPoint", resourceCulture);
            }
        }
        
        public static string ed_ChooseInsertPoint {
            get {
                return ResourceManager.GetString("ed_ChooseInsertPoint", resourceCulture);
            }
        }
        
        public static string ed_ChooseObjectsForEditing {
            get {
                return ResourceManager.GetString("ed_ChooseObjectsForEditing", resourceCulture);
            }
        }
        
        public static string ed_ChoosePoint1 {
            get {
                return ResourceManager.GetString("ed_ChoosePoint1", resourceCulture);
            }
        }
        
        public static string ed_ChoosePoint2 {
            get {
                return ResourceManager.GetString("ed_ChoosePoint2", resourceCulture);
            }
        }
        
        public static string ed_ChooseStartPointOr {
            get {
                return ResourceManager.GetString("ed_ChooseStartPointOr", resourceCulture);
            }
        }
        
        public static string ed_CoordinatesDrawing {
            get {
                return ResourceManager.GetString("ed_CoordinatesDrawing", resourceCulture);
            }
        }
        
        public static string ed_CoordinatesFile {
            get {
                return ResourceManager.GetString("ed_CoordinatesFile", resourceCulture);
            }
        }
        
        public static string ed_CoordinatesOption {
            get {
                return ResourceManager.GetString("ed_CoordinatesOption", resourceCulture);
            }
        }
        
        public static string ed_CoordinatesPKO {
            get {
                return ResourceManager.GetString("ed_CoordinatesPKO", resourceCulture);
            }
        }
        
        public static string ed_CoordinateSystem {
            get {
                return ResourceManager.GetString("ed_CoordinateSystem", resourceCulture);
            }
        }
        
        public static string ed_copying {
            get {
                return ResourceManager.GetString("ed_copying", resourceCulture);
            }
        }
        
        public static string ed_CopyOK {
            get {
                return ResourceManager.GetString("ed_CopyOK", resourceCulture);
            }
        }
        
        public static string ed_downloading {
            get {
                return ResourceManager.GetString("ed_downloading", resourceCulture);
            }
        }
        
        public static string ed_downloadingFromOldFile {
            get {
                return ResourceManager.GetString("ed_downloadingFromOldFile", resourceCulture);
            }
        }
        
        public static string ed_downloadOK {
            get {
                return ResourceManager.GetString("ed_downloadOK", resourceCulture);
            }
        }
        
        public static string ed_Error {
            get {
                return ResourceManager.GetString("ed_Error", resourceCulture);
            }
        }
        
        public static string ed_ErrorOccurred {
            get {
                return ResourceManager.GetString("ed_ErrorOccurred", resourceCulture);
            }
        }
        
        public static string ed_FoundLessThanRwoPoles {
            get {
                return ResourceManager.GetString("ed_FoundLessThanRwoPoles", resourceCulture);
            }
        }
        
        public static string ed_InvalidObjectType {
            get {
                return ResourceManager.GetString("ed_InvalidObjectType", resourceCulture);
            }
        }
        
        public static string ed_key_All {
            get {
                return ResourceManager.GetString("ed_key_All", resourceCulture);
            }
        }
        
        public static string ed_key_Other {
            get {
                return ResourceManager.GetString("ed_key_Other", resourceCulture);
            }
        }
        
        public static string ed_key_PolesOnly {
            get {
                return ResourceManager.GetString("ed_key_PolesOnly", resourceCulture);
            }
        }
        
        public static string ed_key_Select {
            get {
                return ResourceManager.GetString("ed_key_Select", resourceCulture);
            }
        }
        
        public static string ed_Linear {
            get {
                return ResourceManager.GetString("ed_Linear", resourceCulture);
            }
        }
        
        public static string ed_LinearUndo {
            get {
                return ResourceManager.GetString("ed_LinearUndo", resourceCulture);
            }
        }
        
        public static string ed_MleaderSelectOptions {
            get {
                return ResourceManager.GetString("ed_MleaderSelectOptions", resourceCulture);
            }
        }
        
        public static string ed_mline_Bottom {
            get {
                return ResourceManager.GetString("ed_mline_Bottom", resourceCulture);
            }
        }
        
        public static string ed_mline_Center {
            get {
                return ResourceManager.GetString("ed_mline_Center", resourceCulture);
            }
        }
        
        public static string ed_mline_Justification {
            get {
                return ResourceManager.GetString("ed_mline_Justification", resourceCulture);
            }
        }
        
        public static string ed_mline_Message {
            get {
                return ResourceManager.GetString("ed_mline_Message", resourceCulture);
            }
        }
        
        public static string ed_mline_Scale {
            get {
                return ResourceManager.GetString("ed_mline_Scale", resourceCulture);
            }
        }
        
        public static string ed_mline_Style {
            get {
                return ResourceManager.GetString("ed_mline_Style", resourceCulture);
            }
        }
        
        public static string ed_mline_Top {
            get {
                return ResourceManager.GetString("ed_mline_Top", resourceCulture);
            }
        }
        
        public static string ed_NextPoint {
            get {
                return ResourceManager.GetString("ed_NextPoint", resourceCulture);
            }
        }
        
        public static string ed_NoDataForMleader {
            get {
                return ResourceManager.GetString("ed_NoDataForMleader", resourceCulture);
            }
        }
        
        public static string ed_NoObjectsSelected {
            get {
                return ResourceManager.GetString("ed_NoObjectsSelected", resourceCulture);
            }
        }
        
        public static string ed_noXData {
            get {
                return ResourceManager.GetString("ed_noXData", resourceCulture);
            }
        }
        
        public static string ed_plineEndPointOfArc {
            get {
                return ResourceManager.GetString("ed_plineEndPointOfArc", resourceCulture);
            }
        }
        
        public static string ed_plineStartPoint {
            get {
                return ResourceManager.GetString("ed_plineStartPoint", resourceCulture);
            }
        }
        
        public static string ed_PrintZCoordinate {
            get {
                return ResourceManager.GetString("ed_PrintZCoordinate", resourceCulture);
            }
        }
        
        public static string ed_restoringFromBackup {
            get {
                return ResourceManager.GetString("ed_restoringFromBackup", resourceCulture);
            }
        }
        
        public static string ed_RestrictedAreaPDO {
            get {
                return ResourceManager.GetString("ed_RestrictedAreaPDO", resourceCulture);
            }
        }
        
        public static string ed_RestrictedAreaPKO {
            get {
                return ResourceManager.GetString("ed_RestrictedAreaPKO", resourceCulture);
            }
        }
        
        public static string ed_SelectAPoint {
            get {
                return ResourceManager.GetString("ed_SelectAPoint", resourceCulture);
            }
        }
        
        public static string ed_SelectFlatPolyline {
            get {
                return ResourceManager.GetString("ed_SelectFlatPolyline", resourceCulture);
            }
        }
        
        public static string ed_SelectObject {
            get {
                return ResourceManager.GetString("ed_SelectObject", resourceCulture);
            }
        }
        
        public static string ed_selectTemplate {
            get {
                return ResourceManager.GetString("ed_selectTemplate", resourceCulture);
            }
        }
        
        public static string ed_selectTypes {
            get {
                return ResourceManager.GetString("ed_selectTypes", resourceCulture);
            }
        }
        
        public static string ed_SomethingIsLocked {
            get {
                return ResourceManager.GetString("ed_SomethingIsLocked", resourceCulture);
            }
        }
        
        public static string ed_SpecifyFirstPointOr {
            get {
                return ResourceManager.GetString("ed_SpecifyFirstPointOr", resourceCulture);
            }
        }
        
        public static string ed_SpecifyLandingLocation {
            get {
                return ResourceManager.GetString("ed_SpecifyLandingLocation", resourceCulture);
            }
        }
        
        public static string ed_UnknownObjectType {
            get {
                return ResourceManager.GetString("ed_UnknownObjectType", resourceCulture);
            }
        }
        
        public static string ed_updateFailed {
            get {
                return ResourceManager.GetString("ed_updateFailed", resourceCulture);
            }
        }
        
        public static string ed_UpdatesNotFound {
            get {
                return ResourceManager.GetString("ed_UpdatesNotFound", resourceCulture);
            }
        }
        
        public static string ed_userCancel {
            get {
                return ResourceManager.GetString("ed_userCancel", resourceCulture);
            }
        }
        
        public static string err_blockNotFound {
            get {
                return ResourceManager.GetString("err_blockNotFound", resourceCulture);
            }
        }
        
        public static string err_blocksFileNotFound {
            get {
                return ResourceManager.GetString("err_blocksFileNotFound", resourceCulture);
            }
        }
        
        public static string err_BOMnotFound {
            get {
                return ResourceManager.GetString("err_BOMnotFound", resourceCulture);
            }
        }
        
        public static string err_ErrorMessage {
            get {
                return ResourceManager.GetString("err_ErrorMessage", resourceCulture);
            }
        }
        
        public static string err_UnknownDwgobject {
            get {
                return ResourceManager.GetString("err_UnknownDwgobject", resourceCulture);
            }
        }
        
        public static string err_userdbFileNotFound {
            get {
                return ResourceManager.GetString("err_userdbFileNotFound", resourceCulture);
            }
        }
        
        public static string err_WrongFolder {
            get {
                return ResourceManager.GetString("err_WrongFolder", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string extentionDataName {
            get {
                return ResourceManager.GetString("extentionDataName", resourceCulture);
            }
        }
        
        public static string Favorites {
            get {
                return ResourceManager.GetString("Favorites", resourceCulture);
            }
        }
        
        public static string favoritesDuplication {
            get {
                return ResourceManager.GetString("favoritesDuplication", resourceCulture);
            }
        }
        
        public static string favoritesWarning {
            get {
                return ResourceManager.GetString("favoritesWarning", resourceCulture);
            }
        }
        
        public static string fileAccessDenied {
            get {
                return ResourceManager.GetString("fileAccessDenied", resourceCulture);
            }
        }
        
        public static string grEd_add_tooltip {
            get {
                return ResourceManager.GetString("grEd_add_tooltip", resourceCulture);
            }
        }
        
        public static string grEd_displayedObjectTypes {
            get {
                return ResourceManager.GetString("grEd_displayedObjectTypes", resourceCulture);
            }
        }
        
        public static string grEd_exportToDWG {
            get {
                return ResourceManager.GetString("grEd_exportToDWG", resourceCulture);
            }
        }
        
        public static string grEd_exportToDWG_tooltip {
            get {
                return ResourceManager.GetString("grEd_exportToDWG_tooltip", resourceCulture);
            }
        }
        
        public static string grEd_groupSimilar {
            get {
                return ResourceManager.GetString("grEd_groupSimilar", resourceCulture);
            }
        }
        
        public static string grEd_poleNumber {
            get {
                return ResourceManager.GetString("grEd_poleNumber", resourceCulture);
            }
        }
        
        public static string grEd_quantityOfStructures {
            get {
                return ResourceManager.GetString("grEd_quantityOfStructures", resourceCulture);
            }
        }
        
        public static string grEd_save_tooltip {
            get {
                return ResourceManager.GetString("grEd_save_tooltip", resourceCulture);
            }
        }
        
        public static string grEd_sum {
            get {
                return ResourceManager.GetString("grEd_sum", resourceCulture);
            }
        }
        
        public static string grEd_Title {
            get {
                return ResourceManager.GetString("grEd_Title", resourceCulture);
            }
        }
        
        public static string groupBox1_Text {
            get {
                return ResourceManager.GetString("groupBox1_Text", resourceCulture);
            }
        }
        
        public static string groupBox3_Text {
            get {
                return ResourceManager.GetString("groupBox3_Text", resourceCulture);
            }
        }
        
        public static string height_above_sea {
            get {
                return ResourceManager.GetString("height_above_sea", resourceCulture);
            }
        }
        
        public static string incorrectPathToBlocks {
            get {
                return ResourceManager.GetString("incorrectPathToBlocks", resourceCulture);
            }
        }
        
        public static string incorrectPathToUserDB {
            get {
                return ResourceManager.GetString("incorrectPathToUserDB", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string label10_Text {
            get {
                return ResourceManager.GetString("label10_Text", resourceCulture);
            }
        }
        
        public static string label11_Text {
            get {
                return ResourceManager.GetString("label11_Text", resourceCulture);
            }
        }
        
        public static string label12_Text {
            get {
                return ResourceManager.GetString("label12_Text", resourceCulture);
            }
        }
        
        public static string label13_Text {
            get {
                return ResourceManager.GetString("label13_Text", resourceCulture);
            }
        }
        
        public static string label18_Text {
            get {
                return ResourceManager.GetString("label18_Text", resourceCulture);
            }
        }
        
        public static string label23_Text {
            get {
                return ResourceManager.GetString("label23_Text", resourceCulture);
            }
        }
        
        public static string label25_Text {
            get {
                return ResourceManager.GetString("label25_Text", resourceCulture);
            }
        }
        
        public static string label27_Text {
            get {
                return ResourceManager.GetString("label27_Text", resourceCulture);
            }
        }
        
        public static string label29_Text {
            get {
                return ResourceManager.GetString("label29_Text", resourceCulture);
            }
        }
        
        public static string label30_Text {
            get {
                return ResourceManager.GetString("label30_Text", resourceCulture);
            }
        }
        
        public static string label31_Text {
            get {
                return ResourceManager.GetString("label31_Text", resourceCulture);
            }
        }
        
        public static string label32_Text {
            get {
                return ResourceManager.GetString("label32_Text", resourceCulture);
            }
        }
        
        public static string label5_Text {
            get {
                return ResourceManager.GetString("label5_Text", resourceCulture);
            }
        }
        
        public static string lbl_BOM {
            get {
                return ResourceManager.GetString("lbl_BOM", resourceCulture);
            }
        }
        
        public static string lbl_BOW {
            get {
                return ResourceManager.GetString("lbl_BOW", resourceCulture);
            }
        }
        
        public static string lbl_Materials_1m {
            get {
                return ResourceManager.GetString("lbl_Materials_1m", resourceCulture);
            }
        }
        
        public static string lbl1_AdditionalMaterials {
            get {
                return ResourceManager.GetString("lbl1_AdditionalMaterials", resourceCulture);
            }
        }
        
        public static string lbl2_AdditionalMaterials {
            get {
                return ResourceManager.GetString("lbl2_AdditionalMaterials", resourceCulture);
            }
        }
        
        public static string linkLabel1_Text {
            get {
                return ResourceManager.GetString("linkLabel1_Text", resourceCulture);
            }
        }
        
        public static string LinkToTheProject {
            get {
                return ResourceManager.GetString("LinkToTheProject", resourceCulture);
            }
        }
        
        public static string loc_ {
            get {
                return ResourceManager.GetString("loc_", resourceCulture);
            }
        }
        
        public static string loc_byFact {
            get {
                return ResourceManager.GetString("loc_byFact", resourceCulture);
            }
        }
        
        public static string loc_byProject {
            get {
                return ResourceManager.GetString("loc_byProject", resourceCulture);
            }
        }
        
        public static string loc_cabel {
            get {
                return ResourceManager.GetString("loc_cabel", resourceCulture);
            }
        }
        
        public static string loc_end {
            get {
                return ResourceManager.GetString("loc_end", resourceCulture);
            }
        }
        
        public static string loc_length {
            get {
                return ResourceManager.GetString("loc_length", resourceCulture);
            }
        }
        
        public static string loc_mark {
            get {
                return ResourceManager.GetString("loc_mark", resourceCulture);
            }
        }
        
        public static string loc_qty {
            get {
                return ResourceManager.GetString("loc_qty", resourceCulture);
            }
        }
        
        public static string loc_root {
            get {
                return ResourceManager.GetString("loc_root", resourceCulture);
            }
        }
        
        public static string loc_start {
            get {
                return ResourceManager.GetString("loc_start", resourceCulture);
            }
        }
        
        public static string localDBname {
            get {
                return ResourceManager.GetString("localDBname", resourceCulture);
            }
        }
        
        public static string lop {
            get {
                return ResourceManager.GetString("lop", resourceCulture);
            }
        }
        
        public static string lop_name {
            get {
                return ResourceManager.GetString("lop_name", resourceCulture);
            }
        }
        
        public static string lop_numbers {
            get {
                return ResourceManager.GetString("lop_numbers", resourceCulture);
            }
        }
        
        public static string lop_parts {
            get {
                return ResourceManager.GetString("lop_parts", resourceCulture);
            }
        }
        
        public static string lop_poleType {
            get {
                return ResourceManager.GetString("lop_poleType", resourceCulture);
            }
        }
        
        public static string lop_sum {
            get {
                return ResourceManager.GetString("lop_sum", resourceCulture);
            }
        }
        
        public static string lop04 {
            get {
                return ResourceManager.GetString("lop04", resourceCulture);
            }
        }
        
        public static string lop10 {
            get {
                return ResourceManager.GetString("lop10", resourceCulture);
            }
        }
        
        public static string lop35 {
            get {
                return ResourceManager.GetString("lop35", resourceCulture);
            }
        }
        
        public static string lopComm {
            get {
                return ResourceManager.GetString("lopComm", resourceCulture);
            }
        }
        
        public static string may_not_conform_PUE_6_2_12 {
            get {
                return ResourceManager.GetString("may_not_conform_PUE_6_2_12", resourceCulture);
            }
        }
        
        public static string mech_CalcCrossing {
            get {
                return ResourceManager.GetString("mech_CalcCrossing", resourceCulture);
            }
        }
        
        public static string mech_CalcSpans {
            get {
                return ResourceManager.GetString("mech_CalcSpans", resourceCulture);
            }
        }
        
        public static string mech_Caption {
            get {
                return ResourceManager.GetString("mech_Caption", resourceCulture);
            }
        }
        
        public static string mech_cr_Calc {
            get {
                return ResourceManager.GetString("mech_cr_Calc", resourceCulture);
            }
        }
        
        public static string mech_cr_Clearance {
            get {
                return ResourceManager.GetString("mech_cr_Clearance", resourceCulture);
            }
        }
        
        public static string mech_cr_CrossedObject {
            get {
                return ResourceManager.GetString("mech_cr_CrossedObject", resourceCulture);
            }
        }
        
        public static string mech_cr_Distance {
            get {
                return ResourceManager.GetString("mech_cr_Distance", resourceCulture);
            }
        }
        
        public static string mech_cr_Hor {
            get {
                return ResourceManager.GetString("mech_cr_Hor", resourceCulture);
            }
        }
        
        public static string mech_cr_NormalMode {
            get {
                return ResourceManager.GetString("mech_cr_NormalMode", resourceCulture);
            }
        }
        
        public static string mech_cr_Normative {
            get {
                return ResourceManager.GetString("mech_cr_Normative", resourceCulture);
            }
        }
        
        public static string mech_cr_Number {
            get {
                return ResourceManager.GetString("mech_cr_Number", resourceCulture);
            }
        }
        
        public static string mech_cr_Outline {
            get {
                return ResourceManager.GetString("mech_cr_Outline", resourceCulture);
            }
        }
        
        public static string mech_cr_Owner {
            get {
                return ResourceManager.GetString("mech_cr_Owner", resourceCulture);
            }
        }
        
        public static string mech_cr_Picketage {
            get {
                return ResourceManager.GetString("mech_cr_Picketage", resourceCulture);
            }
        }
        
        public static string mech_cr_ProfileMarks {
            get {
                return ResourceManager.GetString("mech_cr_ProfileMarks", resourceCulture);
            }
        }
        
        public static string mech_cr_Sag {
            get {
                return ResourceManager.GetString("mech_cr_Sag", resourceCulture);
            }
        }
        
        public static string mech_cr_Vert {
            get {
                return ResourceManager.GetString("mech_cr_Vert", resourceCulture);
            }
        }
        
        public static string mech_cr_WireMarks {
            get {
                return ResourceManager.GetString("mech_cr_WireMarks", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_Ground {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_Ground", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_NavigableRiver_IceLevel {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_NavigableRiver_IceLevel", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_NavigableRiver_WaterLevel {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_NavigableRiver_WaterLevel", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_NotNavigableRiver_IceLevel {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_NotNavigableRiver_IceLevel", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_NotNavigableRiver_WaterLevel {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_NotNavigableRiver_WaterLevel", resourceCulture);
            }
        }
        
        public static string mech_CrossedObjectType_Wire {
            get {
                return ResourceManager.GetString("mech_CrossedObjectType_Wire", resourceCulture);
            }
        }
        
        public static string mess_discardUnsavedChanges {
            get {
                return ResourceManager.GetString("mess_discardUnsavedChanges", resourceCulture);
            }
        }
        
        public static string mess_InvalidDataInput {
            get {
                return ResourceManager.GetString("mess_InvalidDataInput", resourceCulture);
            }
        }
        
        public static string mess_noElementsForBOM {
            get {
                return ResourceManager.GetString("mess_noElementsForBOM", resourceCulture);
            }
        }
        
        public static string mess_PartDduplicating {
            get {
                return ResourceManager.GetString("mess_PartDduplicating", resourceCulture);
            }
        }
        
        public static string mess_PartDduplicatingMerge {
            get {
                return ResourceManager.GetString("mess_PartDduplicatingMerge", resourceCulture);
            }
        }
        
        public static string mess_restartToSave {
            get {
                return ResourceManager.GetString("mess_restartToSave", resourceCulture);
            }
        }
        
        public static string mess_ThisObjectHasNoAddData {
            get {
                return ResourceManager.GetString("mess_ThisObjectHasNoAddData", resourceCulture);
            }
        }
        
        public static string mess_TooManyObjectsSelected {
            get {
                return ResourceManager.GetString("mess_TooManyObjectsSelected", resourceCulture);
            }
        }
        
        public static string mess_unknownElementFound {
            get {
                return ResourceManager.GetString("mess_unknownElementFound", resourceCulture);
            }
        }
        
        public static string mess_unknownElementType {
            get {
                return ResourceManager.GetString("mess_unknownElementType", resourceCulture);
            }
        }
        
        public static string mLeaderSuffix {
            get {
                return ResourceManager.GetString("mLeaderSuffix", resourceCulture);
            }
        }
        
        public static string mp_Block {
            get {
                return ResourceManager.GetString("mp_Block", resourceCulture);
            }
        }
        
        public static string mp_Color {
            get {
                return ResourceManager.GetString("mp_Color", resourceCulture);
            }
        }
        
        public static string mp_CopyFromTemplate {
            get {
                return ResourceManager.GetString("mp_CopyFromTemplate", resourceCulture);
            }
        }
        
        public static string mp_Data {
            get {
                return ResourceManager.GetString("mp_Data", resourceCulture);
            }
        }
        
        public static string mp_End {
            get {
                return ResourceManager.GetString("mp_End", resourceCulture);
            }
        }
        
        public static string mp_Graphics {
            get {
                return ResourceManager.GetString("mp_Graphics", resourceCulture);
            }
        }
        
        public static string mp_Layer {
            get {
                return ResourceManager.GetString("mp_Layer", resourceCulture);
            }
        }
        
        public static string mp_LineType {
            get {
                return ResourceManager.GetString("mp_LineType", resourceCulture);
            }
        }
        
        public static string mp_LineWeight {
            get {
                return ResourceManager.GetString("mp_LineWeight", resourceCulture);
            }
        }
        
        public static string mp_Merge {
            get {
                return ResourceManager.GetString("mp_Merge", resourceCulture);
            }
        }
        
        public static string mp_MergeBOMToolTip {
            get {
                return ResourceManager.GetString("mp_MergeBOMToolTip", resourceCulture);
            }
        }
        
        public static string mp_MergeBOWToolTip {
            get {
                return ResourceManager.GetString("mp_MergeBOWToolTip", resourceCulture);
            }
        }
        
        public static string mp_RestOfTheData {
            get {
                return ResourceManager.GetString("mp_RestOfTheData", resourceCulture);
            }
        }
        
        public static string mp_SchemeSymbol {
            get {
                return ResourceManager.GetString("mp_SchemeSymbol", resourceCulture);
            }
        }
        
        public static string mp_SelectAll {
            get {
                return ResourceManager.GetString("mp_SelectAll", resourceCulture);
            }
        }
        
        public static string mp_Start {
            get {
                return ResourceManager.GetString("mp_Start", resourceCulture);
            }
        }
        
        public static string mp_Title {
            get {
                return ResourceManager.GetString("mp_Title", resourceCulture);
            }
        }
        
        public static string myParts {
            get {
                return ResourceManager.GetString("myParts", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string noDescription {
            get {
                return ResourceManager.GetString("noDescription", resourceCulture);
            }
        }
        
        public static string nothingToSend {
            get {
                return ResourceManager.GetString("nothingToSend", resourceCulture);
            }
        }
        
        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        public static string numberOfDisplayedParts {
            get {
                return ResourceManager.GetString("numberOfDisplayedParts", resourceCulture);
            }
        }
        
        public static string object_z {
            get {
                return ResourceManager.GetString("object_z", resourceCulture);
            }
        }
        
        public static string palette_assemblies {
            get {
                return ResourceManager.GetString("palette_assemblies", resourceCulture);
            }
        }
        
        public static string palette_cables {
            get {
                return ResourceManager.GetString("palette_cables", resourceCulture);
            }
        }
        
        public static string palette_commands {
            get {
                return ResourceManager.GetString("palette_commands", resourceCulture);
            }
        }
        
        public static string palette_name {
            get {
                return ResourceManager.GetString("palette_name", resourceCulture);
            }
        }
        
        public static string palette_properties {
            get {
                return ResourceManager.GetString("palette_properties", resourceCulture);
            }
        }
        
        public static string parts_copySuccess {
            get {
                return ResourceManager.GetString("parts_copySuccess", resourceCulture);
            }
        }
        
        public static string parts_copyWarning {
            get {
                return ResourceManager.GetString("parts_copyWarning", resourceCulture);
            }
        }
        
        public static string partsSelectionTitle {
            get {
                return ResourceManager.GetString("partsSelectionTitle", resourceCulture);
            }
        }
        
        public static string PleaseEnterAName {
            get {
                return ResourceManager.GetString("PleaseEnterAName", resourceCulture);
            }
        }
        
        public static string pole1_number {
            get {
                return ResourceManager.GetString("pole1_number", resourceCulture);
            }
        }
        
        public static string pole1_ToolTip {
            get {
                return ResourceManager.GetString("pole1_ToolTip", resourceCulture);
            }
        }
        
        public static string pole1_z {
            get {
                return ResourceManager.GetString("pole1_z", resourceCulture);
            }
        }
        
        public static string pole2_number {
            get {
                return ResourceManager.GetString("pole2_number", resourceCulture);
            }
        }
        
        public static string pole2_ToolTip {
            get {
                return ResourceManager.GetString("pole2_ToolTip", resourceCulture);
            }
        }
        
        public static string pole2_z {
            get {
                return ResourceManager.GetString("pole2_z", resourceCulture);
            }
        }
        
        public static string ProgramWillBeStopped {
            get {
                return ResourceManager.GetString("ProgramWillBeStopped", resourceCulture);
            }
        }
        
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        public static string ps_Search {
            get {
                return ResourceManager.GetString("ps_Search", resourceCulture);
            }
        }
        
        public static string ps_SearchToolTip {
            get {
                return ResourceManager.GetString("ps_SearchToolTip", resourceCulture);
            }
        }
        
        public static string publicListofParts {
            get {
                return ResourceManager.GetString("publicListofParts", resourceCulture);
            }
        }
        
        public static string quantity {
            get {
                return ResourceManager.GetString("quantity", resourceCulture);
            }
        }
        
        public static string radioBut_dwg_Text {
            get {
                return ResourceManager.GetString("radioBut_dwg_Text", resourceCulture);
            }
        }
        
        public static string radioBut_redef_Text {
            get {
                return ResourceManager.GetString("radioBut_redef_Text", resourceCulture);
            }
        }
        
        public static string rb_standard_type_Text {
            get {
                return ResourceManager.GetString("rb_standard_type_Text", resourceCulture);
            }
        }
        
        public static string rb_user_type_Text {
            get {
                return ResourceManager.GetString("rb_user_type_Text", resourceCulture);
            }
        }
        
        public static string re_Attribute {
            get {
                return ResourceManager.GetString("re_Attribute", resourceCulture);
            }
        }
        
        public static string re_AttributeNotFound {
            get {
                return ResourceManager.GetString("re_AttributeNotFound", resourceCulture);
            }
        }
        
        public static string re_SelectPole {
            get {
                return ResourceManager.GetString("re_SelectPole", resourceCulture);
            }
        }
        
        public static string replace {
            get {
                return ResourceManager.GetString("replace", resourceCulture);
            }
        }
        
        public static string sag_defl {
            get {
                return ResourceManager.GetString("sag_defl", resourceCulture);
            }
        }
        
        public static string save {
            get {
                return ResourceManager.GetString("save", resourceCulture);
            }
        }
        
        public static string Saving {
            get {
                return ResourceManager.GetString("Saving", resourceCulture);
            }
        }
        
        public static string sc_DistancePrompt {
            get {
                return ResourceManager.GetString("sc_DistancePrompt", resourceCulture);
            }
        }
        
        public static string sc_FailedToMap {
            get {
                return ResourceManager.GetString("sc_FailedToMap", resourceCulture);
            }
        }
        
        public static string sc_MapWarning {
            get {
                return ResourceManager.GetString("sc_MapWarning", resourceCulture);
            }
        }
        
        public static string sc_NoConductorsSelected {
            get {
                return ResourceManager.GetString("sc_NoConductorsSelected", resourceCulture);
            }
        }
        
        public static string sc_NoPolesSelected {
            get {
                return ResourceManager.GetString("sc_NoPolesSelected", resourceCulture);
            }
        }
        
        public static string sc_Number {
            get {
                return ResourceManager.GetString("sc_Number", resourceCulture);
            }
        }
        
        public static string sc_PoleNumbers {
            get {
                return ResourceManager.GetString("sc_PoleNumbers", resourceCulture);
            }
        }
        
        public static string sc_PolylineOppositeDirectionWarning {
            get {
                return ResourceManager.GetString("sc_PolylineOppositeDirectionWarning", resourceCulture);
            }
        }
        
        public static string sc_PrintNamesPrompt {
            get {
                return ResourceManager.GetString("sc_PrintNamesPrompt", resourceCulture);
            }
        }
        
        public static string sc_PrintSpansPrompt {
            get {
                return ResourceManager.GetString("sc_PrintSpansPrompt", resourceCulture);
            }
        }
        
        public static string sc_SectionLength {
            get {
                return ResourceManager.GetString("sc_SectionLength", resourceCulture);
            }
        }
        
        public static string sc_Wire {
            get {
                return ResourceManager.GetString("sc_Wire", resourceCulture);
            }
        }
        
        public static string sc_WireLength {
            get {
                return ResourceManager.GetString("sc_WireLength", resourceCulture);
            }
        }
        
        public static string search {
            get {
                return ResourceManager.GetString("search", resourceCulture);
            }
        }
        
        public static string select {
            get {
                return ResourceManager.GetString("select", resourceCulture);
            }
        }
        
        public static string settings_Annotations {
            get {
                return ResourceManager.GetString("settings_Annotations", resourceCulture);
            }
        }
        
        public static string settings_BlockScaleFactor {
            get {
                return ResourceManager.GetString("settings_BlockScaleFactor", resourceCulture);
            }
        }
        
        public static string settings_BlocksDwg {
            get {
                return ResourceManager.GetString("settings_BlocksDwg", resourceCulture);
            }
        }
        
        public static string settings_BOM {
            get {
                return ResourceManager.GetString("settings_BOM", resourceCulture);
            }
        }
        
        public static string settings_ByLayer {
            get {
                return ResourceManager.GetString("settings_ByLayer", resourceCulture);
            }
        }
        
        public static string settings_Cancel {
            get {
                return ResourceManager.GetString("settings_Cancel", resourceCulture);
            }
        }
        
        public static string settings_Ceiling {
            get {
                return ResourceManager.GetString("settings_Ceiling", resourceCulture);
            }
        }
        
        public static string settings_Conductors {
            get {
                return ResourceManager.GetString("settings_Conductors", resourceCulture);
            }
        }
        
        public static string settings_Coordinates {
            get {
                return ResourceManager.GetString("settings_Coordinates", resourceCulture);
            }
        }
        
        public static string settings_CoordsRounding {
            get {
                return ResourceManager.GetString("settings_CoordsRounding", resourceCulture);
            }
        }
        
        public static string settings_DefaultDWG {
            get {
                return ResourceManager.GetString("settings_DefaultDWG", resourceCulture);
            }
        }
        
        public static string settings_DefaultUserDatabase {
            get {
                return ResourceManager.GetString("settings_DefaultUserDatabase", resourceCulture);
            }
        }
        
        public static string settings_Edit {
            get {
                return ResourceManager.GetString("settings_Edit", resourceCulture);
            }
        }
        
        public static string settings_FavoriteFolder {
            get {
                return ResourceManager.GetString("settings_FavoriteFolder", resourceCulture);
            }
        }
        
        public static string settings_FilePaths {
            get {
                return ResourceManager.GetString("settings_FilePaths", resourceCulture);
            }
        }
        
        public static string settings_FillColumnComment {
            get {
                return ResourceManager.GetString("settings_FillColumnComment", resourceCulture);
            }
        }
        
        public static string settings_Layers {
            get {
                return ResourceManager.GetString("settings_Layers", resourceCulture);
            }
        }
        
        public static string settings_Location {
            get {
                return ResourceManager.GetString("settings_Location", resourceCulture);
            }
        }
        
        public static string settings_Main {
            get {
                return ResourceManager.GetString("settings_Main", resourceCulture);
            }
        }
        
        public static string settings_MLeader {
            get {
                return ResourceManager.GetString("settings_MLeader", resourceCulture);
            }
        }
        
        public static string settings_MLeaderShowConductorLength {
            get {
                return ResourceManager.GetString("settings_MLeaderShowConductorLength", resourceCulture);
            }
        }
        
        public static string settings_MLeaderShowPlanLength {
            get {
                return ResourceManager.GetString("settings_MLeaderShowPlanLength", resourceCulture);
            }
        }
        
        public static string settings_PolylineFromDrawing {
            get {
                return ResourceManager.GetString("settings_PolylineFromDrawing", resourceCulture);
            }
        }
        
        public static string settings_PrintZCoordinate {
            get {
                return ResourceManager.GetString("settings_PrintZCoordinate", resourceCulture);
            }
        }
        
        public static string settings_Rounding {
            get {
                return ResourceManager.GetString("settings_Rounding", resourceCulture);
            }
        }
        
        public static string settings_RoundingBOM {
            get {
                return ResourceManager.GetString("settings_RoundingBOM", resourceCulture);
            }
        }
        
        public static string settings_RoundingBOMTooltip {
            get {
                return ResourceManager.GetString("settings_RoundingBOMTooltip", resourceCulture);
            }
        }
        
        public static string settings_RoundingConditionTooltip {
            get {
                return ResourceManager.GetString("settings_RoundingConditionTooltip", resourceCulture);
            }
        }
        
        public static string settings_RoundingPolylineTooltip {
            get {
                return ResourceManager.GetString("settings_RoundingPolylineTooltip", resourceCulture);
            }
        }
        
        public static string settings_Save {
            get {
                return ResourceManager.GetString("settings_Save", resourceCulture);
            }
        }
        
        public static string settings_Service {
            get {
                return ResourceManager.GetString("settings_Service", resourceCulture);
            }
        }
        
        public static string settings_SortBomByDescription {
            get {
                return ResourceManager.GetString("settings_SortBomByDescription", resourceCulture);
            }
        }
        
        public static string settings_Structures {
            get {
                return ResourceManager.GetString("settings_Structures", resourceCulture);
            }
        }
        
        public static string settings_Symbols {
            get {
                return ResourceManager.GetString("settings_Symbols", resourceCulture);
            }
        }
        
        public static string settings_SymbolsFile {
            get {
                return ResourceManager.GetString("settings_SymbolsFile", resourceCulture);
            }
        }
        
        public static string settings_Trenches {
            get {
                return ResourceManager.GetString("settings_Trenches", resourceCulture);
            }
        }
        
        public static string settings_UCS {
            get {
                return ResourceManager.GetString("settings_UCS", resourceCulture);
            }
        }
        
        public static string settings_Unit {
            get {
                return ResourceManager.GetString("settings_Unit", resourceCulture);
            }
        }
        
        public static string settings_Units_Items1 {
            get {
                return ResourceManager.GetString("settings_Units.Items1", resourceCulture);
            }
        }
        
        public static string settings_Units_Items2 {
            get {
                return ResourceManager.GetString("settings_Units.Items2", resourceCulture);
            }
        }
        
        public static string settings_WindowTitle {
            get {
                return ResourceManager.GetString("settings_WindowTitle", resourceCulture);
            }
        }
        
        public static string settings_WiresCablesAfterCalculations {
            get {
                return ResourceManager.GetString("settings_WiresCablesAfterCalculations", resourceCulture);
            }
        }
        
        public static string settings_WriteConductorLengthComment {
            get {
                return ResourceManager.GetString("settings_WriteConductorLengthComment", resourceCulture);
            }
        }
        
        public static string setttings_AdditionalPercentage {
            get {
                return ResourceManager.GetString("setttings_AdditionalPercentage", resourceCulture);
            }
        }
        
        public static string sl_documentationLanguage {
            get {
                return ResourceManager.GetString("sl_documentationLanguage", resourceCulture);
            }
        }
        
        public static string sl_tip {
            get {
                return ResourceManager.GetString("sl_tip", resourceCulture);
            }
        }
        
        public static string sp_Angle {
            get {
                return ResourceManager.GetString("sp_Angle", resourceCulture);
            }
        }
        
        public static string sp_BOM {
            get {
                return ResourceManager.GetString("sp_BOM", resourceCulture);
            }
        }
        
        public static string sp_code {
            get {
                return ResourceManager.GetString("sp_code", resourceCulture);
            }
        }
        
        public static string sp_Contractor {
            get {
                return ResourceManager.GetString("sp_Contractor", resourceCulture);
            }
        }
        
        public static string sp_cost {
            get {
                return ResourceManager.GetString("sp_cost", resourceCulture);
            }
        }
        
        public static string sp_ExtraParts {
            get {
                return ResourceManager.GetString("sp_ExtraParts", resourceCulture);
            }
        }
        
        public static string sp_Intersection {
            get {
                return ResourceManager.GetString("sp_Intersection", resourceCulture);
            }
        }
        
        public static string sp_LineName {
            get {
                return ResourceManager.GetString("sp_LineName", resourceCulture);
            }
        }
        
        public static string sp_manufacturer {
            get {
                return ResourceManager.GetString("sp_manufacturer", resourceCulture);
            }
        }
        
        public static string sp_name {
            get {
                return ResourceManager.GetString("sp_name", resourceCulture);
            }
        }
        
        public static string sp_name1 {
            get {
                return ResourceManager.GetString("sp_name1", resourceCulture);
            }
        }
        
        public static string sp_Name2 {
            get {
                return ResourceManager.GetString("sp_Name2", resourceCulture);
            }
        }
        
        public static string sp_nameShort {
            get {
                return ResourceManager.GetString("sp_nameShort", resourceCulture);
            }
        }
        
        public static string sp_nameShort1 {
            get {
                return ResourceManager.GetString("sp_nameShort1", resourceCulture);
            }
        }
        
        public static string sp_note {
            get {
                return ResourceManager.GetString("sp_note", resourceCulture);
            }
        }
        
        public static string sp_Notes {
            get {
                return ResourceManager.GetString("sp_Notes", resourceCulture);
            }
        }
        
        public static string sp_Number {
            get {
                return ResourceManager.GetString("sp_Number", resourceCulture);
            }
        }
        
        public static string sp_ObjNum {
            get {
                return ResourceManager.GetString("sp_ObjNum", resourceCulture);
            }
        }
        
        public static string sp_On {
            get {
                return ResourceManager.GetString("sp_On", resourceCulture);
            }
        }
        
        public static string sp_PerUnit {
            get {
                return ResourceManager.GetString("sp_PerUnit", resourceCulture);
            }
        }
        
        public static string sp_PoleFunction {
            get {
                return ResourceManager.GetString("sp_PoleFunction", resourceCulture);
            }
        }
        
        public static string sp_PoleNumber {
            get {
                return ResourceManager.GetString("sp_PoleNumber", resourceCulture);
            }
        }
        
        public static string sp_position {
            get {
                return ResourceManager.GetString("sp_position", resourceCulture);
            }
        }
        
        public static string sp_price {
            get {
                return ResourceManager.GetString("sp_price", resourceCulture);
            }
        }
        
        public static string sp_pricelistName {
            get {
                return ResourceManager.GetString("sp_pricelistName", resourceCulture);
            }
        }
        
        public static string sp_priceNotFound {
            get {
                return ResourceManager.GetString("sp_priceNotFound", resourceCulture);
            }
        }
        
        public static string sp_ProjectDescription {
            get {
                return ResourceManager.GetString("sp_ProjectDescription", resourceCulture);
            }
        }
        
        public static string sp_Qty2 {
            get {
                return ResourceManager.GetString("sp_Qty2", resourceCulture);
            }
        }
        
        public static string sp_quantity {
            get {
                return ResourceManager.GetString("sp_quantity", resourceCulture);
            }
        }
        
        public static string sp_quantity2 {
            get {
                return ResourceManager.GetString("sp_quantity2", resourceCulture);
            }
        }
        
        public static string sp_relevanceDate {
            get {
                return ResourceManager.GetString("sp_relevanceDate", resourceCulture);
            }
        }
        
        public static string sp_SafetyFactor {
            get {
                return ResourceManager.GetString("sp_SafetyFactor", resourceCulture);
            }
        }
        
        public static string sp_SectionLenght {
            get {
                return ResourceManager.GetString("sp_SectionLenght", resourceCulture);
            }
        }
        
        public static string sp_ServiceLineName {
            get {
                return ResourceManager.GetString("sp_ServiceLineName", resourceCulture);
            }
        }
        
        public static string sp_ServiceLineNumber {
            get {
                return ResourceManager.GetString("sp_ServiceLineNumber", resourceCulture);
            }
        }
        
        public static string sp_ServiceLinesTableName {
            get {
                return ResourceManager.GetString("sp_ServiceLinesTableName", resourceCulture);
            }
        }
        
        public static string sp_Span {
            get {
                return ResourceManager.GetString("sp_Span", resourceCulture);
            }
        }
        
        public static string sp_StandardNumber {
            get {
                return ResourceManager.GetString("sp_StandardNumber", resourceCulture);
            }
        }
        
        public static string sp_Tension {
            get {
                return ResourceManager.GetString("sp_Tension", resourceCulture);
            }
        }
        
        public static string sp_Total {
            get {
                return ResourceManager.GetString("sp_Total", resourceCulture);
            }
        }
        
        public static string sp_type {
            get {
                return ResourceManager.GetString("sp_type", resourceCulture);
            }
        }
        
        public static string sp_unit {
            get {
                return ResourceManager.GetString("sp_unit", resourceCulture);
            }
        }
        
        public static string sp_unit2 {
            get {
                return ResourceManager.GetString("sp_unit2", resourceCulture);
            }
        }
        
        public static string sp_Unit3 {
            get {
                return ResourceManager.GetString("sp_Unit3", resourceCulture);
            }
        }
        
        public static string sp_weight {
            get {
                return ResourceManager.GetString("sp_weight", resourceCulture);
            }
        }
        
        public static string sp_Weight2 {
            get {
                return ResourceManager.GetString("sp_Weight2", resourceCulture);
            }
        }
        
        public static string sp_WireLayout {
            get {
                return ResourceManager.GetString("sp_WireLayout", resourceCulture);
            }
        }
        
        public static string sp_works {
            get {
                return ResourceManager.GetString("sp_works", resourceCulture);
            }
        }
        
        public static string spanLength {
            get {
                return ResourceManager.GetString("spanLength", resourceCulture);
            }
        }
        
        public static string successfullyAddedToFavorites {
            get {
                return ResourceManager.GetString("successfullyAddedToFavorites", resourceCulture);
            }
        }
        
        public static string sup_BoldMessage {
            get {
                return ResourceManager.GetString("sup_BoldMessage", resourceCulture);
            }
        }
        
        public static string sup_Message {
            get {
                return ResourceManager.GetString("sup_Message", resourceCulture);
            }
        }
        
        public static string sup_OkButton {
            get {
                return ResourceManager.GetString("sup_OkButton", resourceCulture);
            }
        }
        
        public static string sup_Title {
            get {
                return ResourceManager.GetString("sup_Title", resourceCulture);
            }
        }
        
        public static string symbols {
            get {
                return ResourceManager.GetString("symbols", resourceCulture);
            }
        }
        
        public static string symbols_Plans {
            get {
                return ResourceManager.GetString("symbols_Plans", resourceCulture);
            }
        }
        
        public static string symbols_Schemes {
            get {
                return ResourceManager.GetString("symbols_Schemes", resourceCulture);
            }
        }
        
        public static string tr_backfilling_ground {
            get {
                return ResourceManager.GetString("tr_backfilling_ground", resourceCulture);
            }
        }
        
        public static string tr_backfilling_sand {
            get {
                return ResourceManager.GetString("tr_backfilling_sand", resourceCulture);
            }
        }
        
        public static string tr_constr_works {
            get {
                return ResourceManager.GetString("tr_constr_works", resourceCulture);
            }
        }
        
        public static string tr_digging {
            get {
                return ResourceManager.GetString("tr_digging", resourceCulture);
            }
        }
        
        public static string tr_materials {
            get {
                return ResourceManager.GetString("tr_materials", resourceCulture);
            }
        }
        
        public static string tr_segment_num {
            get {
                return ResourceManager.GetString("tr_segment_num", resourceCulture);
            }
        }
        
        public static string tr_sum_by_type {
            get {
                return ResourceManager.GetString("tr_sum_by_type", resourceCulture);
            }
        }
        
        public static string tr_type {
            get {
                return ResourceManager.GetString("tr_type", resourceCulture);
            }
        }
        
        public static string trenches {
            get {
                return ResourceManager.GetString("trenches", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string udb_Compare {
            get {
                return ResourceManager.GetString("udb_Compare", resourceCulture);
            }
        }
        
        public static string udb_DiffTitle {
            get {
                return ResourceManager.GetString("udb_DiffTitle", resourceCulture);
            }
        }
        
        public static string udb_Duplicate {
            get {
                return ResourceManager.GetString("udb_Duplicate", resourceCulture);
            }
        }
        
        public static string udb_GreenLabels {
            get {
                return ResourceManager.GetString("udb_GreenLabels", resourceCulture);
            }
        }
        
        public static string udb_MaxQuantity {
            get {
                return ResourceManager.GetString("udb_MaxQuantity", resourceCulture);
            }
        }
        
        public static string udb_Title {
            get {
                return ResourceManager.GetString("udb_Title", resourceCulture);
            }
        }
        
        public static string udb_Upload {
            get {
                return ResourceManager.GetString("udb_Upload", resourceCulture);
            }
        }
        
        public static string units_cubic_meter {
            get {
                return ResourceManager.GetString("units_cubic_meter", resourceCulture);
            }
        }
        
        public static string units_meter {
            get {
                return ResourceManager.GetString("units_meter", resourceCulture);
            }
        }
        
        public static string units_millimeter {
            get {
                return ResourceManager.GetString("units_millimeter", resourceCulture);
            }
        }
        
        public static string units_pcs {
            get {
                return ResourceManager.GetString("units_pcs", resourceCulture);
            }
        }
        
        public static string valueCannotBeEmpty {
            get {
                return ResourceManager.GetString("valueCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string valueMustBePositive {
            get {
                return ResourceManager.GetString("valueMustBePositive", resourceCulture);
            }
        }
        
        public static string valueMustBePositive2 {
            get {
                return ResourceManager.GetString("valueMustBePositive2", resourceCulture);
            }
        }
        
        public static string valueMustBeUnique {
            get {
                return ResourceManager.GetString("valueMustBeUnique", resourceCulture);
            }
        }
        
        public static string w_BillOfWork {
            get {
                return ResourceManager.GetString("w_BillOfWork", resourceCulture);
            }
        }
        
        public static string w_Code {
            get {
                return ResourceManager.GetString("w_Code", resourceCulture);
            }
        }
        
        public static string w_Code2 {
            get {
                return ResourceManager.GetString("w_Code2", resourceCulture);
            }
        }
        
        public static string w_Description {
            get {
                return ResourceManager.GetString("w_Description", resourceCulture);
            }
        }
        
        public static string w_Name {
            get {
                return ResourceManager.GetString("w_Name", resourceCulture);
            }
        }
        
        public static string w_Name2 {
            get {
                return ResourceManager.GetString("w_Name2", resourceCulture);
            }
        }
        
        public static string w_Num {
            get {
                return ResourceManager.GetString("w_Num", resourceCulture);
            }
        }
        
        public static string w_Num2 {
            get {
                return ResourceManager.GetString("w_Num2", resourceCulture);
            }
        }
        
        public static string w_Price {
            get {
                return ResourceManager.GetString("w_Price", resourceCulture);
            }
        }
        
        public static string w_Quantity {
            get {
                return ResourceManager.GetString("w_Quantity", resourceCulture);
            }
        }
        
        public static string w_Unit {
            get {
                return ResourceManager.GetString("w_Unit", resourceCulture);
            }
        }
        
        public static string w_UserWorks {
            get {
                return ResourceManager.GetString("w_UserWorks", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string wire_Z_onPole1Lbl {
            get {
                return ResourceManager.GetString("wire_Z_onPole1Lbl", resourceCulture);
            }
        }
        
        public static string wire_Z_onPole2Lbl {
            get {
                return ResourceManager.GetString("wire_Z_onPole2Lbl", resourceCulture);
            }
        }
        
        public static string wnd_title {
            get {
                return ResourceManager.GetString("wnd_title", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
