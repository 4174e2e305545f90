/*
 * These classes are plain property bags with no behaviour. Part, type, unit and supplier ids are
 * strings, while heading, category, pricelist and project ids are ints. Join rows such as
 * StructurePart, TrenchPart and PartPrice refer to those ids. Nullable doubles on Conductor and
 * IntermediatePole are values a row may leave empty, so readers must check them before use.
 */
using System;

namespace QuaraVel.Core.Entities.Models.MainDB
{
    // Rows of the catalogue database (maindatabase), read by the DataAccess main repositories; property names follow the SQL columns and aliases.
    public class Heading { public int Id { get; set; } public string Name { get; set; } public int Order { get; set; } }

    public class ObjectType { public string Id { get; set; } public string Name { get; set; } public int HeadingId { get; set; } public int Order { get; set; } public bool IsPole { get; set; } }

    /// <summary>
    /// ParentId is a non-nullable int, unlike UserDB.StructureFolder.ParentId, so every row stores
    /// a number.
    /// </summary>
    public class Category { public int Id { get; set; } public int ParentId { get; set; } public string Name { get; set; } public bool UseInLop { get; set; } public bool Visibility { get; set; } }

    public class Unit { public string Id { get; set; } public string Name { get; set; } }

    public class Supplier { public string Id { get; set; } public string Name { get; set; } }

    /// <summary>
    /// UserPartsViewModel searches Id, Name and Code. It compares Id with user parts' ids to mark
    /// overrides and passes UseInLop to the part factory.
    /// </summary>
    public class Part
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int HeadingId { get; set; }
        public int CategoryId { get; set; }
        public string SupplierId { get; set; }
        public string UnitId { get; set; }
        public double Weight { get; set; }
        public bool Visibility { get; set; }
        public bool UseInLop { get; set; }
    }

    /// <summary>
    /// Linked to Part through PartId; every technical value may be null.
    /// </summary>
    public class Conductor
    {
        public string PartId { get; set; }
        public int Multiplier { get; set; }
        public string TypeId { get; set; }
        public double? Diameter { get; set; }
        public double? CrossSection { get; set; }
        public double? ElasticModule { get; set; }
        public double? Alpha { get; set; }
        public double? MBL { get; set; }
        public double? Tmax { get; set; }
        public double? TmaxAnnual { get; set; }
        public double? TmaxAnnualVibA { get; set; }
        public double? TmaxAnnualVibB { get; set; }
        public double? LmaxVibA { get; set; }
        public double? LmaxVibB { get; set; }
        public double? ClearancePop { get; set; }
        public double? ClearanceUnpop { get; set; }
    }

    /// <summary>
    /// Depth is always present, while the other strength values may be null.
    /// </summary>
    public class IntermediatePole
    {
        public string PartId { get; set; }
        public double Depth { get; set; }
        public double? Moment { get; set; }
        public double? Length { get; set; }
        public double? Area { get; set; }
        public double? AbovegroundWeight { get; set; }
        public double? Flexure { get; set; }
        public double? Beta { get; set; }
        public double? AerodynamicCoeff { get; set; }
    }

    public class Location { public string Id { get; set; } public string Name { get; set; } public string Language { get; set; } public int Order { get; set; } public bool UIVisibility { get; set; } }

    /// <summary>
    /// Date may be null. This is the only use of System in this file.
    /// </summary>
    public class Pricelist { public int Id { get; set; } public string Name { get; set; } public DateTime? Date { get; set; } public string CurrencyFormat { get; set; } public bool IsVisible { get; set; } public int Rating { get; set; } }

    /// <summary>
    /// One price per pair of part and pricelist, held as decimal.
    /// </summary>
    public class PartPrice { public string PartId { get; set; } public int PricelistId { get; set; } public decimal Price { get; set; } }

    public class StandardProject
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public bool UseInLop { get; set; }
        public int ImageIndex { get; set; }
        public bool Visibility { get; set; }
    }

    public class Structure
    {
        public string Id { get; set; }
        public string TypeId { get; set; }
        public string PlanSymbol { get; set; }
        public string SchemeSymbol { get; set; }
        public int StandardProjectId { get; set; }
        /// <summary>
        /// The structure's description.
        /// </summary>
        public string Name { get; set; }
        public string DrawingNumber { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// Quantity is a plain number here, whereas the user database's rows also carry a Formula.
    /// </summary>
    public class StructurePart { public string StructureId { get; set; } public string PartId { get; set; } public double Quantity { get; set; } public string Comment { get; set; } }

    public class StructureLink { public string StructureId { get; set; } public string LinkUrl { get; set; } public string LinkText { get; set; } }

    public class Trench { public string Id { get; set; } public string TypeId { get; set; } public int TiltAngle { get; set; } }

    public class TrenchType { public string Id { get; set; } public double Width { get; set; } public double Depth { get; set; } }

    public class TrenchPart { public string TrenchId { get; set; } public string PartId { get; set; } public double Quantity { get; set; } public string Comment { get; set; } }

    /// <summary>
    /// Unit is stored as text on the work itself.
    /// </summary>
    public class Work { public string Id { get; set; } public string Name { get; set; } public string Unit { get; set; } public int FolderId { get; set; } }
}
