/*
 * Defines a tree node, Item, with a name, an id, a child collection and an expanded flag. Many
 * subclasses add nothing or only a parent id, description or file list, so most differ from Item
 * only by their runtime type. Only the Items setter raises PropertyChanged; every other property
 * here is a plain auto-property with no notification. FileLink and its three empty subclasses pair
 * a name with a URI. TypeOfObject describes an object type whose header and pole fields are left
 * out of XML serialization.
 */
using System;
using System.Collections.ObjectModel;

namespace QuaraVel.Core.Entities
{
    public class Item : BaseNotifyPropertyChanged
    {
        public String Name { get; set; }

        public Int32 Id { get; set; }

        /// <summary>
        /// Null until Items is assigned; none of these types creates a collection on its own.
        /// </summary>
        ObservableCollection<Item> items;

        public ObservableCollection<Item> Items
        {
            get
            {
                return items;
            }

            set
            {
                // Only replacing the whole collection is announced here; adding or removing
                // children raises the collection's own CollectionChanged instead.
                items = value;
                OnPropertyChanged("Items");
            }
        }


        public Boolean IsExpanded { get; set; }

    }

    public class MainDB : Item { }

    public class MainDBServer : Item { }

    public class FolderRU : Item { }

    public class FolderUA : Item { }

    public class FolderKZ : Item { }

    public class FolderBY : Item { }

    public class FolderPL : Item { }

    public class FolderAZ : Item { }
    public class FolderTR : Item { }

    public class FolderUserStructures : Item
    {
        public int? ParentId { get; set; }
    }

    public class UserDataBase : FolderUserStructures
    {
        public bool ShowWarningMessage { get; set; }
    }

    public class Folder : Item { }

    public class FolderLV : Item { }

    public class FolderMV : Item { }

    public class FolderMV2 : Item { }

    public class StructurePaletteViewModel : Item
    {
        public String Description { get; set; }

        public ObservableCollection<FileLink> Files { get; set; }

        public String Image { get; set; }

        public Boolean ShowImagePreview
        {
            get
            {
                // True only when Image holds a non-whitespace string; since Image raises no
                // notification, bindings are not told when this value changes.
                return !String.IsNullOrWhiteSpace(Image);
            }
        }
    }

    public class UserStructurePaletteViewModel : Item
    {
        public Int32 FolderId { get; set; }

        public String Description { get; set; }

        public String ObjectType { get; set; }

        public ObservableCollection<FileLink> Files { get; set; }
    }

    public class FolderTrenches : Item { }

    public class ConductorLeaf : Item { }

    public class TrenchLeaf : Item { }

    public class FileLink
    {
        public String Name { get; set; }

        public String URI { get; set; }
    }

    public class FilePDF : FileLink { }

    public class FileDWG : FileLink { }

    public class FileZIP : FileLink { }

    public class FolderParts : Item { }

    public class FolderMainDBParts : FolderParts
    {
        public int? ParentId { get; set; }
    }

    public class FolderUserParts : Item { }

    public class FolderWorks : Item
    {
        /// <summary>
        /// Non-nullable Int64, unlike the int? ParentId of FolderUserStructures and
        /// FolderMainDBParts, so an unset value reads as 0.
        /// </summary>
        public Int64 ParentId { get; set; }
    }

    public class FolderUserWorks : FolderWorks { }

    public class FolderMainWorks : FolderWorks { }

    public class TypeOfObject
    {
        public String ID { get; set; }

        public String LocalizedName { get; set; }

        public Boolean IsUnknownObjectType { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public String TargetHeaderName { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Int32 TargetHeaderOrder { get; set; }

        /// <summary>
        /// The internal setter means only this assembly can assign it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean IsPole { get; internal set; }
    }

}
