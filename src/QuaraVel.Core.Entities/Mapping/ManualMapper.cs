/*
 * Converts between the UserDB and MainDB records and the part, work, structure, folder, dialog and
 * CAD models by copying properties by hand. Both Map overloads go into MapInternal. MapInternal
 * returns null for a null source and returns the source itself when it already fits the
 * destination. Otherwise it tries collection mapping, then walks a fixed chain of
 * source/destination type checks where the first match wins. Collections are mapped element by
 * element through the same chain. A pair with no rule throws InvalidOperationException, so each
 * new conversion needs its own branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UserDB = QuaraVel.Core.Entities.Models.UserDB;

namespace QuaraVel.Core.Entities.Mapping
{
    using MainDB = QuaraVel.Core.Entities.Models.MainDB; // inside the namespace, so the class Core.Entities.MainDB does not hide it
    /// <summary>
    /// Holds no fields, so instances are interchangeable; the collection helper creates a fresh one
    /// for each element.
    /// </summary>
    public class ManualMapper : IMapper
    {
        /// <summary>
        /// The runtime type of the source picks the rule, not TDestination's relation to any static
        /// type. A null result cast to a value-type TDestination throws instead of yielding
        /// default.
        /// </summary>
        public TDestination Map<TDestination>(object source)
        {
            return (TDestination)MapInternal(source, typeof(TDestination));
        }

        /// <summary>
        /// TSource plays no part in choosing the rule; this overload behaves exactly like the
        /// one-argument form on the boxed source.
        /// </summary>
        public TDestination Map<TSource, TDestination>(TSource source)
        {
            return (TDestination)MapInternal(source, typeof(TDestination));
        }

        /// <summary>
        /// Order matters: the identity check and collection mapping run before any type-specific
        /// rule. Among the specific rules, the first whose source and destination both match is
        /// used.
        /// </summary>
        private object MapInternal(object source, Type destinationType)
        {
            // Checked before GetType, which would otherwise throw on null.
            if (source == null) return null;

            // The `is` tests below also accept derived instances, so a subclass of a mapped source
            // type follows its base type's rule.
            var sourceType = source.GetType();
            // Hands back the same instance, not a copy, so later edits through the result also
            // change the source.
            if (destinationType.IsAssignableFrom(sourceType)) return source;

            // IEnumerable collections (IList, arrays, etc.)
            if (TryMapCollection(source, destinationType, out object mapped))
                return mapped;

            // UserDB.Structure -> CAD model
            if (source is UserDB.Structure srcS &&
                destinationType == typeof(StructureCadModel))
            {
                // Also converts the nested parts and works through the structure-part and
                // structure-work helpers.
                return MapUserStructureToCad(srcS);
            }

            if (source is StructureCadModel csrcS &&
                destinationType == typeof(UserDB.Structure))
            {
                // Inverse of the previous rule; children are converted back with the CAD-to-user
                // helpers.
                return MapCadStructureToUser(csrcS);
            }

            if (source is UserDB.StructurePart srcSp &&
                destinationType == typeof(PartCadModel))
            {
                return MapUserStructurePartToCad(srcSp);
            }

            if (source is PartCadModel csrcSp &&
                destinationType == typeof(UserDB.StructurePart))
            {
                return MapCadPartToUserStructurePart(csrcSp);
            }

            if (source is UserDB.StructureWork srcSw &&
                destinationType == typeof(WorkCadModel))
            {
                return MapUserStructureWorkToCad(srcSw);
            }

            if (source is WorkCadModel csrcSw &&
                destinationType == typeof(UserDB.StructureWork))
            {
                return MapCadWorkToUserStructureWork(csrcSw);
            }

            // Part -> PartCadModel / Part copy
            if (source is Part partIn && destinationType == typeof(PartCadModel))
            {
                // Formula is set empty rather than derived, and IsOn takes the bill-of-materials
                // flag. A null Comment becomes an empty string.
                return new PartCadModel
                {
                    Id = partIn.Id,
                    Quantity = partIn.Quantity,
                    IsOn = partIn.UseInTheBOM,
                    Comment = partIn.Comment ?? string.Empty,
                    Formula = string.Empty
                };
            }

            if (source is Part partIn2 && destinationType == typeof(Part))
            {
                return CopyPart(partIn2);
            }

            // UserPart -> Part derivation
            if (source is UserPart userPart && destinationType == typeof(Part))
            {
                // Always marked as a user part; the bill-of-materials flag follows the source.
                return new Part
                {
                    Id = userPart.Id,
                    LongName = userPart.LongName,
                    Code = userPart.Code,
                    Supplier = userPart.Supplier,
                    Unit = userPart.Unit,
                    Weight = userPart.Weight,
                    UseInTheBOM = userPart.UseInLop,
                    Id_default_heading = userPart.Id_default_heading,
                    IsUserPart = true,
                    Comment = string.Empty
                };
            }

            // MainDB.Part -> Part derivation
            if (source is MainDB.Part mainDbPart && destinationType == typeof(Part))
            {
                // Only this Part rule fills Id_group, taking it from CategoryId. Supplier and Unit
                // are blanked, and the part is marked as not user-defined with IDnotFound cleared.
                return new Part
                {
                    Id_default_heading = mainDbPart.HeadingId,
                    Id_group = mainDbPart.CategoryId,
                    Id = mainDbPart.Id,
                    LongName = mainDbPart.Name,
                    Code = mainDbPart.Code,
                    Weight = mainDbPart.Weight,
                    UseInTheBOM = mainDbPart.UseInLop,
                    Supplier = string.Empty,
                    Unit = string.Empty,
                    Comment = string.Empty,
                    IDnotFound = false,
                    IsUserPart = false
                };
            }

            // UserDB.Part -> Part derivation
            if (source is UserDB.Part userDbPart && destinationType == typeof(Part))
            {
                // Marks the result as a user part; Id_group and Quantity keep their defaults
                // because the user record has no such values here.
                return new Part
                {
                    Id = userDbPart.Id,
                    LongName = userDbPart.LongName,
                    Code = userDbPart.Code,
                    Supplier = userDbPart.Supplier,
                    Unit = userDbPart.Unit,
                    Weight = userDbPart.Weight,
                    UseInTheBOM = userDbPart.UseInLop,
                    Id_default_heading = userDbPart.HeadingId,
                    Comment = string.Empty,
                    IsUserPart = true
                };
            }

            // Part -> UserDB.Part derivation
            if (source is Part p && destinationType == typeof(UserDB.Part))
            {
                // Quantity, Comment, Id_group and IsUserPart are dropped. A Part mapped here and
                // back through the UserDB.Part rule returns with IsUserPart true and Id_group
                // unset, whatever it held before.
                return new UserDB.Part
                {
                    Id = p.Id,
                    LongName = p.LongName,
                    Code = p.Code,
                    Supplier = p.Supplier,
                    Unit = p.Unit,
                    Weight = p.Weight,
                    UseInLop = p.UseInTheBOM,
                    HeadingId = p.Id_default_heading
                };
            }

            // UserPart -> UserDB.Part derivation
            if (source is UserPart up && destinationType == typeof(UserDB.Part))
            {
                // Copies the same eight fields as the Part rule above, with Id_default_heading
                // stored as HeadingId.
                return new UserDB.Part
                {
                    Id = up.Id,
                    LongName = up.LongName,
                    Code = up.Code,
                    Supplier = up.Supplier,
                    Unit = up.Unit,
                    Weight = up.Weight,
                    UseInLop = up.UseInLop,
                    HeadingId = up.Id_default_heading
                };
            }

            // UserDB.Part -> UserPart derivation
            if (source is UserDB.Part userPartDbIn && destinationType == typeof(UserPart))
            {
                // Reverse of the previous rule: HeadingId goes back into Id_default_heading and
                // the other seven fields copy by name.
                return new UserPart
                {
                    Id = userPartDbIn.Id,
                    LongName = userPartDbIn.LongName,
                    Code = userPartDbIn.Code,
                    Supplier = userPartDbIn.Supplier,
                    Unit = userPartDbIn.Unit,
                    Weight = userPartDbIn.Weight,
                    UseInLop = userPartDbIn.UseInLop,
                    Id_default_heading = userPartDbIn.HeadingId
                };
            }

            // MainDB.Work -> Work derivation
            if (source is MainDB.Work mainWork && destinationType == typeof(Work))
            {
                // MainDB works carry Unit under the same name, unlike user works, which use
                // DefaultUnit.
                return new Work
                {
                    Id = mainWork.Id,
                    Name = mainWork.Name,
                    Unit = mainWork.Unit,
                    FolderId = mainWork.FolderId
                };
            }

            // UserDB.Work -> Work derivation
            if (source is UserDB.Work userWork && destinationType == typeof(Work))
            {
                // DefaultUnit becomes Unit. Id, Name and FolderId copy straight.
                return new Work
                {
                    Id = userWork.Id,
                    Name = userWork.Name,
                    Unit = userWork.DefaultUnit,
                    FolderId = userWork.FolderId
                };
            }

            // Work -> UserDB.Work derivation
            if (source is Work work && destinationType == typeof(UserDB.Work))
            {
                // Inverse of the UserDB.Work rule. A round trip through these two rules keeps all
                // four fields.
                return new UserDB.Work
                {
                    Id = work.Id,
                    Name = work.Name,
                    DefaultUnit = work.Unit,
                    FolderId = work.FolderId
                };
            }

            // UserDB.StructureFolder -> FolderUserStructures derivation
            if (source is UserDB.StructureFolder structureFolderIn && destinationType == typeof(FolderUserStructures))
            {
                // Only the id, parent id and name are copied; the folder tree is rebuilt from
                // ParentId by whoever consumes the result.
                return new FolderUserStructures
                {
                    Id = structureFolderIn.Id,
                    ParentId = structureFolderIn.ParentId,
                    Name = structureFolderIn.Name
                };
            }

            // UserDB.Structure -> UserStructurePaletteViewModel derivation
            if (source is UserDB.Structure structureIn && destinationType == typeof(UserStructurePaletteViewModel))
            {
                // Both Name and Description take the structure's Id; the structure's parts, works
                // and drawing values are not carried into the palette item.
                return new UserStructurePaletteViewModel
                {
                    Name = structureIn.Id,
                    Description = structureIn.Id,
                    FolderId = structureIn.FolderId,
                    ObjectType = structureIn.ObjectType
                };
            }

            // UserDB.Part -> PartDialogDTO derivation
            if (source is UserDB.Part partDialogSrc && destinationType == typeof(PartDialogDTO))
            {
                // Supplier becomes Manufacturer and HeadingId becomes IdGroup. Every item from
                // this rule is flagged as a user part and enabled for selection.
                return new PartDialogDTO
                {
                    ID = partDialogSrc.Id,
                    LongName = partDialogSrc.LongName,
                    Code = partDialogSrc.Code,
                    Manufacturer = partDialogSrc.Supplier,
                    Unit = partDialogSrc.Unit,
                    Weight = partDialogSrc.Weight,
                    IdGroup = partDialogSrc.HeadingId,
                    IsUserPart = true,
                    IsEnabledToSelect = true
                };
            }

            // MainDB.Category -> FolderMainDBParts derivation
            if (source is MainDB.Category category && destinationType == typeof(FolderMainDBParts))
            {
                // Copies id, parent id and name, as the structure-folder rule does.
                return new FolderMainDBParts
                {
                    Id = category.Id,
                    ParentId = category.ParentId,
                    Name = category.Name
                };
            }

            // Also raised from inside collection mapping when an element type has no rule, which
            // abandons the partly built list.
            throw new InvalidOperationException(
                $"ManualMapper: mapping '{sourceType.FullName}' -> '{destinationType.FullName}' is not configured.");
        }

        /// <summary>
        /// Returns false when the source is not enumerable or the destination has no element type,
        /// so MapInternal goes on to the specific rules. The result is always a List&lt;T&gt; or a
        /// T[]. Map's final cast succeeds only when the destination accepts one of those.
        /// </summary>
        private static bool TryMapCollection(object source, Type destinationType, out object result)
        {
            result = null;

            // A string is IEnumerable<char>; without this check a string source could be split
            // into per-character elements.
            if (source is string) return false;
            if (!(source is IEnumerable sourceEnumerable)) return false;

            // For example, destination List<Part> gives element type Part, and a destination
            // Part[] also gives Part.
            Type elementType = GetDestinationElementType(destinationType);
            if (elementType == null) return false;

            // Built through reflection so the list's element type matches the destination. For
            // example, mapping to IEnumerable<Part> yields a List<Part> rather than a
            // List<object>.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var item in sourceEnumerable)
            {
                // Null items stay null. Every other item re-enters the full chain, so nested
                // collections are mapped recursively, and an item already of the element type is
                // kept as the same instance.
                object mappedItem = item == null ? null : new ManualMapper().MapInternal(item, elementType);
                list.Add(mappedItem);
            }

            // An array needs its length up front, so the list is filled first and then copied into
            // an array of exactly list.Count elements.
            if (destinationType.IsArray)
            {
                Array array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                result = array;
                return true;
            }

            result = list;
            return true;
        }

        /// <summary>
        /// Returns null for anything not seen as a typed collection, including non-generic
        /// collections such as ArrayList, which then fall through to the type rules.
        /// </summary>
        private static Type GetDestinationElementType(Type destinationType)
        {
            if (destinationType.IsArray) return destinationType.GetElementType();

            // These four generic definitions are read directly. Other generic types, such as
            // HashSet<T>, go through the interface scan below.
            if (destinationType.IsGenericType)
            {
                Type genericType = destinationType.GetGenericTypeDefinition();
                if (genericType == typeof(IEnumerable<>)
                    || genericType == typeof(ICollection<>)
                    || genericType == typeof(IList<>)
                    || genericType == typeof(List<>))
                {
                    return destinationType.GetGenericArguments()[0];
                }
            }

            // The first IEnumerable<T> found wins; for Dictionary<K,V> that gives
            // KeyValuePair<K,V>. GetInterfaces does not guarantee any order, so a type with
            // several IEnumerable<T> interfaces has no fixed pick.
            foreach (Type iface in destinationType.GetInterfaces())
            {
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return iface.GetGenericArguments()[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Name comes from the record's Id and Number starts empty. A null Parts or Works list on
        /// the source is skipped rather than iterated.
        /// </summary>
        private static StructureCadModel MapUserStructureToCad(UserDB.Structure src)
        {
            var dest = new StructureCadModel
            {
                Name = src.Id,
                Number = string.Empty,
                ObjectType = src.ObjectType,
                BlockName = src.BlockName,
                SchemeSymbol = src.SchemeSymbol,
                DescriptionUserValue = src.DescriptionUserValue,
                DrawingUserValue = src.DrawingUserValue,
                ProjectUserValue = src.ProjectUserValue,
                OverrideDescription = src.OverrideDescription,
                OverrideDrawing = src.OverrideDrawing,
                OverrideProject = src.OverrideProject,
                HeadingUserValue = src.HeadingUserValue
            };

            // Each stored part becomes a PartCadModel, with its PartId becoming the model's Id.
            if (src.Parts != null)
            {
                foreach (UserDB.StructurePart srcPart in src.Parts)
                {
                    dest.Parts.Add(MapUserStructurePartToCad(srcPart));
                }
            }

            if (src.Works != null)
            {
                foreach (UserDB.StructureWork srcWork in src.Works)
                {
                    dest.Works.Add(MapUserStructureWorkToCad(srcWork));
                }
            }

            return dest;
        }

        /// <summary>
        /// Number is not carried back. A structure with Number "7" mapped to UserDB and then back
        /// to CAD returns with Number empty.
        /// </summary>
        private static UserDB.Structure MapCadStructureToUser(StructureCadModel src)
        {
            var dest = new UserDB.Structure
            {
                Id = src.Name,
                ObjectType = src.ObjectType,
                BlockName = src.BlockName,
                SchemeSymbol = src.SchemeSymbol,
                DescriptionUserValue = src.DescriptionUserValue,
                DrawingUserValue = src.DrawingUserValue,
                ProjectUserValue = src.ProjectUserValue,
                OverrideDescription = src.OverrideDescription,
                OverrideDrawing = src.OverrideDrawing,
                OverrideProject = src.OverrideProject,
                HeadingUserValue = src.HeadingUserValue
            };

            if (src.Parts != null)
            {
                foreach (PartCadModel srcPart in src.Parts)
                {
                    dest.Parts.Add(MapCadPartToUserStructurePart(srcPart));
                }
            }

            if (src.Works != null)
            {
                foreach (WorkCadModel srcWork in src.Works)
                {
                    dest.Works.Add(MapCadWorkToUserStructureWork(srcWork));
                }
            }

            return dest;
        }

        /// <summary>
        /// Null Formula and Comment become empty strings, so these CAD fields are not null after
        /// mapping.
        /// </summary>
        private static PartCadModel MapUserStructurePartToCad(UserDB.StructurePart src)
        {
            return new PartCadModel
            {
                Id = src.PartId,
                Formula = src.Formula ?? string.Empty,
                Quantity = src.Quantity,
                IsOn = src.UseInTheBOM,
                Comment = src.Comment ?? string.Empty
            };
        }

        /// <summary>
        /// Applies the same null-to-empty rule as the reverse direction, so a round trip in either
        /// direction keeps Formula and Comment non-null.
        /// </summary>
        private static UserDB.StructurePart MapCadPartToUserStructurePart(PartCadModel src)
        {
            return new UserDB.StructurePart
            {
                PartId = src.Id,
                Formula = src.Formula ?? string.Empty,
                Quantity = src.Quantity,
                UseInTheBOM = src.IsOn,
                Comment = src.Comment ?? string.Empty
            };
        }

        /// <summary>
        /// Work entries have no Comment, and Id keeps the same name on both sides.
        /// </summary>
        private static WorkCadModel MapUserStructureWorkToCad(UserDB.StructureWork src)
        {
            return new WorkCadModel
            {
                Id = src.Id,
                Formula = src.Formula ?? string.Empty,
                Quantity = src.Quantity,
                IsOn = src.IsOn
            };
        }

        /// <summary>
        /// Mirrors the work-to-CAD helper field for field, including the null-to-empty Formula
        /// rule.
        /// </summary>
        private static UserDB.StructureWork MapCadWorkToUserStructureWork(WorkCadModel src)
        {
            return new UserDB.StructureWork
            {
                Id = src.Id,
                Formula = src.Formula ?? string.Empty,
                Quantity = src.Quantity,
                IsOn = src.IsOn
            };
        }

        /// <summary>
        /// Copies every listed Part field, including Quantity, Comment and the TargetHeader fields
        /// that the other rules producing a Part leave at their defaults.
        /// </summary>
        private static Part CopyPart(Part src)
        {
            return new Part
            {
                Id_default_heading = src.Id_default_heading,
                Id_group = src.Id_group,
                Id = src.Id,
                LongName = src.LongName,
                Code = src.Code,
                Supplier = src.Supplier,
                Unit = src.Unit,
                Weight = src.Weight,
                UseInTheBOM = src.UseInTheBOM,
                Quantity = src.Quantity,
                Comment = src.Comment,
                IDnotFound = src.IDnotFound,
                IsUserPart = src.IsUserPart,
                TargetHeaderName = src.TargetHeaderName,
                TargetHeaderOrder = src.TargetHeaderOrder
            };
        }
    }
}
