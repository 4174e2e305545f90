/*
 * Gathers the fixed column names and layout numbers of a group-editor grid as static properties,
 * so code that builds or reads that grid shares one set of names and indices. The struct has no
 * instance fields; only its static members are used.
 */
namespace QuaraVel.Core.Entities
{
    public readonly struct GroupEditorTableProps
    {
        public static string RowTypeColName { get { return "rowType"; } }
        public static string HeadingColName { get { return "heading"; } }
        public static string HeadingOrderColName { get { return "headingOrder"; } }
        public static string LongNameColName { get { return "longName"; } }
        public static string PartIdColName { get { return "partId"; } }
        public static string UnitColName { get { return "unit"; } }
        public static string WeightColName { get { return "weight"; } }
        public static string TotalColName { get { return "total"; } }
        public static string DataColNamePrefix { get { return "data"; } }

        /// <summary> 0-based index</summary>
        public static int FirstVisibleColIndex { get { return 3; } }

        /// <summary> 0-based index</summary>
        public static int FirstDataColIndex { get { return 5; } }

        public static int ReadOnlyColCountRight { get { return 3; } }
        public static int SpetialRowCount { get { return 2; } }
        /// <summary>
        /// Derived from the two values above: 5 - 1 + 3 = 7.
        /// </summary>
        public static int SpetialColCount { get { return FirstDataColIndex - 1 + ReadOnlyColCountRight; } }
    }
}
