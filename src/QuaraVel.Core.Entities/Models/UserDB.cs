/*
 * UserPartsViewModel maps Part to and from its UserPart and writes the whole list at once. Part
 * holds supplier and unit as text and has no category or visibility, unlike the catalogue's Part.
 * Structure's Parts and Works lists start empty rather than null. StructureWork's Id is a work id,
 * not a row id.
 */
using System.Collections.Generic;

namespace QuaraVel.Core.Entities.Models.UserDB
{
    // Rows of the user database (userdatabase.db), read and written by the DataAccess user repositories; property names follow the SQL columns.
    public class Part
    {
        /// <summary>
        /// Compared against catalogue part ids to tell whether a user part overrides a catalogue
        /// one.
        /// </summary>
        public string Id { get; set; }
        public string LongName { get; set; }
        public string Code { get; set; }
        public string Supplier { get; set; }
        public string Unit { get; set; }
        public double Weight { get; set; }
        public int HeadingId { get; set; }
        public bool UseInLop { get; set; }
    }

    public class Structure
    {
        public string Id { get; set; }
        public int FolderId { get; set; }
        public string ObjectType { get; set; }
        public string BlockName { get; set; }
        public string DescriptionUserValue { get; set; }
        public string DrawingUserValue { get; set; }
        public string ProjectUserValue { get; set; }
        public bool OverrideDescription { get; set; }
        public bool OverrideDrawing { get; set; }
        public bool OverrideProject { get; set; }
        /// <summary>
        /// Defaults as the column does, since the insert binds it explicitly.
        /// </summary>
        public string SchemeSymbol { get; set; } = "defaultBlock";
        public string HeadingUserValue { get; set; }
        /// <summary>
        /// Both lists start empty, so rows can be added without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<StructurePart> Parts { get; set; } = new List<StructurePart>();
        public List<StructureWork> Works { get; set; } = new List<StructureWork>();
    }

    public class StructurePart
    {
        public string StructureId { get; set; }
        public string PartId { get; set; }
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string Formula { get; set; } = "";
        public double Quantity { get; set; }
        public bool UseInTheBOM { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// Id is the work's id.
    /// </summary>
    public class StructureWork
    {
        public string StructureId { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Starts as an empty string, like StructurePart.Formula.
        /// </summary>
        public string Formula { get; set; } = "";
        public double Quantity { get; set; }
        public bool IsOn { get; set; }
    }

    /// <summary>
    /// ParentId is nullable, so a folder may have no parent.
    /// </summary>
    public class StructureFolder { public int Id { get; set; } public int? ParentId { get; set; } public string Name { get; set; } }

    /// <summary>
    /// DefaultUnit holds the unit as text, as the catalogue's Work.Unit does.
    /// </summary>
    public class Work { public string Id { get; set; } public string Name { get; set; } public string DefaultUnit { get; set; } public int FolderId { get; set; } }
}
