/*
 * Resolves bill-of-materials parts from two sources: a user database queried through Dapper, and
 * the in-memory elements table held by the context. GetPart tries the user database first, then
 * the elements table, and otherwise builds a placeholder flagged IDnotFound, so a user part
 * shadows a main element with the same id. Each resolved Part takes its heading name and order
 * from specification_headings. Codes, suppliers and visibility are chosen per the location in
 * preferences, read at call time. Other methods build the selection-dialog list, rewrite or extend
 * the user Parts table, and fill a folder tree of element groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;
using Part = QuaraVel.Core.Entities.Part;

namespace QuaraVel.Infrastructure.Repositories
{
    public class PartRepository
    {
        private readonly QuaraVelDbContext dbContext;
        private readonly UserDbProvider userDbProvider;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;
        private readonly IPreferencesRepository preferencesRepository;

        public PartRepository(QuaraVelDbContext dbContext, UserDbProvider userDbProvider, ILocalizedDataRowRepository localizedDataRowRepository, IPreferencesRepository preferencesRepository)
        {
            this.dbContext = dbContext;
            this.userDbProvider = userDbProvider;
            this.localizedDataRowRepository = localizedDataRowRepository;
            this.preferencesRepository = preferencesRepository;
        }

        public Part GetPart(PartCadModel part)
        {
            // The CAD model's IsOn flag becomes the part's UseInTheBOM value; id, quantity and
            // comment pass through unchanged.
            return GetPart(part.Id, part.Quantity, part.IsOn, part.Comment);
        }

        public Part GetPart(string id, double quantity, bool useInTheBOM, string comment)
        {
            var headings = dbContext.Context.specification_headings;
            var units = dbContext.Context.units;

            // The user database is checked first, so an id stored there wins over the same id in
            // the elements table.
            var partFromUserDb = GetPartFromUserDB(id, quantity, useInTheBOM, comment);

            if (partFromUserDb != null)
            {
                return partFromUserDb;
            }

            var partFromMainDb = GetPartFromMainDB(id, quantity, useInTheBOM, comment);

            if (partFromMainDb != null)
            {
                return partFromMainDb;
            }

            // Placeholder for an id found in neither source: LongName repeats the id, heading 0
            // and the fixed unit key are used, and IDnotFound lets callers tell it apart from a
            // real part. This relies on heading row 0 and that unit row being present in the
            // tables.
            return new Part()
            {
                ID_element = id,
                Quantity = quantity,
                UseInTheBOM = useInTheBOM,
                Comment = comment ?? String.Empty,
                Id_default_heading = 0,
                LongName = id,
                Code = String.Empty,
                Supplier = String.Empty,
                Unit = localizedDataRowRepository.GetLocalizedValueString(units.Rows.Find("шт.") as DataRow, "unit"),
                Weight = 0,
                IDnotFound = true,
                IsUserPart = false,
                TargetHeaderName = localizedDataRowRepository.GetLocalizedValueString(headings.Rows.Find(0) as DataRow, "heading"),
                TargetHeaderOrder = (headings.Rows.Find(0) as DataRow).Field<Int32>("order")
            };
        }

        /// <summary>
        /// Returns null when no Parts row has this id, so GetPart moves on to the elements table.
        /// Column aliases in the SQL map table columns onto Part property names, e.g. HeadingId
        /// onto Id_default_heading.
        /// </summary>
        private Part GetPartFromUserDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            using (var connection = this.userDbProvider.NewConnectionToUserDb())
            {
                const string sql = @"SELECT Id as ID_element, LongName, Code, Supplier, Unit, Weight, HeadingId as Id_default_heading FROM Parts WHERE Id = @Id";
                var queryObject = new { Id = id };

                var part = connection.QueryFirstOrDefault<Part>(sql, queryObject);
                
                if (part == null)
                {
                    return null;
                }

                // Quantity, BOM flag and comment are not stored in the table, so they are copied
                // from the arguments after mapping.
                part.Quantity = quantity;
                part.UseInTheBOM = useInTheBOM;
                part.Comment = comment ?? String.Empty;
                part.IDnotFound = false;
                part.IsUserPart = true;

                // A heading id unknown to specification_headings is reset to 0, so the Find calls
                // below hit the default heading row. Example: a user part saved with HeadingId 42
                // when no heading 42 exists is listed under heading 0.
                if (!dbContext.Context.specification_headings.Rows.Contains(part.Id_default_heading))
                {
                    part.Id_default_heading = 0;
                }

                var headings = dbContext.Context.specification_headings;
                part.TargetHeaderName = localizedDataRowRepository.GetLocalizedValueString(headings.Rows.Find(part.Id_default_heading) as DataRow, "heading");
                part.TargetHeaderOrder = (headings.Rows.Find(part.Id_default_heading) as DataRow).Field<Int32>("order");
                return part;
            }
        }

        /// <summary>
        /// Builds a Part from the elements row keyed by id, and returns null when the id is not a
        /// key so GetPart can fall back to a placeholder.
        /// </summary>
        public Part GetPartFromMainDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            var headings = dbContext.Context.specification_headings;
            var units = dbContext.Context.units;

            var elements = dbContext.Context.elements;
            if (!elements.Rows.Contains(id))
            {
                return null;
            }
            var part = new Part()
            {
                ID_element = id,
                Quantity = quantity,
                UseInTheBOM = useInTheBOM,
                Comment = comment ?? String.Empty,
            };
            
            var elementRow = elements.Rows.Find(id) as DataRow;

            part.Id_default_heading = elementRow.Field<Int32>("id_default_heading");
            part.Id_group = elementRow.Field<Int32>("id_group");
            part.LongName = localizedDataRowRepository.GetLocalizedValueString(elementRow, "longName");
            part.Code = GetPartCode(elementRow);
            // GetPartSupplier swaps the supplier key for the location-specific name when one
            // exists; the ?? turns a null result into an empty string.
            part.Supplier = GetPartSupplier(elementRow.Field<string>("originFactory")) ?? String.Empty;
            part.Unit = localizedDataRowRepository.GetLocalizedValueString(units.Rows.Find(elementRow.Field<string>("unit")) as DataRow, "unit");

            // weight is nullable in the row. A null weight becomes 0, because the non-nullable
            // Field<Double> call would throw on it.
            if (elementRow.Field<Double?>("weight").HasValue)
            {
                part.Weight = elementRow.Field<Double>("weight");
            }
            else
            {
                part.Weight = 0;
            }
            part.IDnotFound = false;
            part.IsUserPart = false;

            var targetHeader = elementRow.Field<Int32>("id_default_heading");
            part.TargetHeaderName = localizedDataRowRepository.GetLocalizedValueString(headings.Rows.Find(targetHeader) as DataRow, "heading");
            part.TargetHeaderOrder = (headings.Rows.Find(targetHeader) as DataRow).Field<Int32>("order");

            return part;
        }

        /// <summary>
        /// Returns false for a null or blank name. Without useLocation, any element id match
        /// counts. With it, the element must also be marked visible in the location-specific
        /// is_visible column, where null counts as not visible.
        /// </summary>
        public bool IsSameNameAsInDatabase(string partName, bool useLocation = false)
        {
            if (String.IsNullOrWhiteSpace(partName))
            {
                return false;
            }

            if (useLocation)
            {
                var element = dbContext.Context.elements.FirstOrDefault(n => n.id_element == partName);
                if (element == null) return false;
                var isVisible = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dbContext.Context.elements, LocalizationType.Location);
                if (element.Field<bool?>(isVisible) == true) return true;
                return false;
            }

            return dbContext.Context.elements.Any(n => n.id_element == partName);
        }

        /// <summary>
        /// The preferences Location value names a column in the suppliers table. When that column
        /// is absent or its cell is null, the input key itself is returned; otherwise the cell's
        /// text is returned.
        /// </summary>
        public String GetPartSupplier(string supplier)
        {
            var supplierRow = dbContext.Context.suppliers.Rows.Find(supplier) as DataRow;
            var preferences = preferencesRepository.GetPreferences();
            var locationColumnName = preferences.Location;

            if (!dbContext.Context.suppliers.Columns.Contains(locationColumnName))
            {
                return supplier;
            }

            if (supplierRow.Field<String>(locationColumnName) == null)
            {
                return supplier;
            }

            return supplierRow.Field<String>(locationColumnName);
        }

        /// <summary>
        /// Prefers the column named "code_" plus the location from preferences, e.g. code_X for
        /// Location X. It falls back to the plain code column when that column is missing or its
        /// cell is null, and a null plain code becomes an empty string.
        /// </summary>
        private String GetPartCode(DataRow elementRow)
        {
            var elements = dbContext.Context.elements;

            var codeRowName = "code";
            var codeLocName = codeRowName + "_" + this.preferencesRepository.GetPreferences().Location;
            var code = String.Empty;

            if (!elements.Columns.Contains(codeLocName))
            {
                return elementRow.Field<String>(codeRowName) ?? String.Empty;
            }

            if (elementRow.Field<String>(codeLocName) == null)
            {
                code = elementRow.Field<String>(codeRowName) ?? String.Empty;
            }
            else
            {
                code = elementRow.Field<String>(codeLocName) ?? String.Empty;
            }

            return code;
        }

        /// <summary>
        /// Lists every visible element from the main dataset, then every user-database part,
        /// without merging duplicates. An id present in both sources appears twice. Each entry is
        /// selectable only if its id is not already in idsOfChosenParts.
        /// </summary>
        public IEnumerable<PartDialogDTO> GetPartsForDialog(List<string> idsOfChosenParts)
        {
            if (idsOfChosenParts == null)
            {
                throw new ArgumentNullException("idsOfChosenParts");
            }

            var parts = new List<PartDialogDTO>();
            var elements = dbContext.Context.elements;
            var units = dbContext.Context.units;

            // Base-localized longName column. Rows with a blank value there fall back to the plain
            // longName column and are flagged LongNameTranslationMissed.
            var longNameLocColName = localizedDataRowRepository.TryGetLocalizedColumnName("longName", elements, LocalizationType.Base);

            var filtredParts = GetVisibleParts();
            foreach (var element in filtredParts)
            {
                var partRow = new PartDialogDTO
                {
                    ID = element.Field<String>("id_element"),
                    IdGroup = element.Field<Int32>("id_group"),
                    Code = GetPartCode(element),
                    Supplier = GetPartSupplier(element.Field<String>("originFactory")) ?? String.Empty,
                    Unit = localizedDataRowRepository.GetLocalizedValueString(units.Rows.Find(element.Field<String>("unit")) as DataRow, "unit")
                };

                if (!String.IsNullOrWhiteSpace(element.Field<String>(longNameLocColName)))
                {
                    partRow.LongName = element.Field<String>(longNameLocColName);
                    partRow.LongNameTranslationMissed = false;
                }
                else
                {
                    partRow.LongName = element.Field<String>("longName");
                    partRow.LongNameTranslationMissed = true;
                }

                if (element.Field<Double?>("weight").HasValue)
                {
                    partRow.Weight = element.Field<Double>("weight");
                }
                else
                {
                    partRow.Weight = 0;
                }
                partRow.IsUserPart = false;

                // List.Contains scans the list, so the cost grows with the number of chosen ids
                // for every element.
                if (idsOfChosenParts.Contains(partRow.ID))
                {
                    partRow.IsEnabledToSelect = false;
                }
                else
                {
                    partRow.IsEnabledToSelect = true;
                }

                parts.Add(partRow);
            }

            using (var connection = this.userDbProvider.NewConnectionToUserDb())
            {
                const string sql = @"SELECT Id as ID, LongName, Code, Supplier, Unit, Weight FROM Parts";

                // User parts get no visibility filter. IdGroup and LongNameTranslationMissed are
                // not selected or set, so they keep whatever the DTO starts with.
                var userParts = connection.Query<PartDialogDTO>(sql);

                foreach (var part in userParts)
                {
                    part.IsUserPart = true;
                    part.IsEnabledToSelect = !idsOfChosenParts.Contains(part.ID);
                    parts.Add(part);
                }
            }
            
            return parts;
        }

        /// <summary>
        /// Keeps only elements whose location-specific is_visible cell is true; rows with false or
        /// null are excluded. The Where is deferred and runs when the caller enumerates it.
        /// </summary>
        private EnumerableRowCollection<lepDataSet.elementsRow> GetVisibleParts()
        {
            var visibilityCol = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dbContext.Context.elements, LocalizationType.Location);
            return dbContext.Context.elements.Where(n => n.Field<bool?>(visibilityCol) == true);
        }

        /// <summary>
        /// Reads every row of the user Parts table, aliasing Id and HeadingId to the UserPart
        /// property names.
        /// </summary>
        public IEnumerable<UserPart> GetUserParts()
        {
            using (var connection = userDbProvider.NewConnectionToUserDb())
            {
                const string sql = @"SELECT Id as ID_element, LongName, Code, Supplier, Unit, Weight, HeadingId as Id_default_heading FROM Parts";
                return connection.Query<UserPart>(sql);
            }
        }

        /// <summary>
        /// Deletes all user parts and inserts the given ones in one transaction. On any failure,
        /// the rollback keeps the previous rows and the exception is rethrown. An empty sequence
        /// leaves the table empty.
        /// </summary>
        public void ReplaceAllUserParts(IEnumerable<UserPart> parts)
        {
            using (var connection = this.userDbProvider.NewConnectionToUserDb())
            {
                // Opened explicitly because BeginTransaction requires an open connection.
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        connection.Execute("DELETE FROM Parts", transaction);

                        const string sql = @"INSERT INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId) VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId)";

                        foreach (var part in parts)
                        {
                            var queryObject = new
                            {
                                Id = part.ID_element,
                                part.LongName,
                                part.Code,
                                part.Supplier,
                                part.Unit,
                                part.Weight,
                                HeadingId = part.Id_default_heading
                            };
                            connection.Execute(sql, queryObject, transaction);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Adds parts without deleting existing rows. INSERT OR IGNORE skips any row that would
        /// break a table constraint, such as a repeated Id, so existing parts are kept, not
        /// overwritten. All inserts commit or roll back together.
        /// </summary>
        public void InsertUserParts(IEnumerable<UserPart> parts)
        {
            using (var connection = this.userDbProvider.NewConnectionToUserDb())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        const string sql = @"INSERT or IGNORE INTO Parts (Id, LongName, Code, Supplier, Unit, Weight, HeadingId) VALUES (@Id, @LongName, @Code, @Supplier, @Unit, @Weight, @HeadingId)";
                        
                        foreach (var part in parts)
                        {
                            var queryObject = new
                            {
                                Id = part.ID_element,
                                part.LongName,
                                part.Code,
                                part.Supplier,
                                part.Unit,
                                part.Weight,
                                HeadingId = part.Id_default_heading
                            };
                            connection.Execute(sql, queryObject, transaction);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Recursively adds one FolderParts child under folder for each visible group whose parent
        /// is parentGroupID, then descends with that group's id. Groups are ordered by the raw
        /// group_name column, while Name shows the localized value. Recursion stops at groups with
        /// no visible children.
        /// </summary>
        public void PopulateTree(int parentGroupID, Item folder)
        {
            var groups = dbContext.Context.groups_of_elements;
            var isVisible = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", groups, LocalizationType.Location);

            var childGroups = groups.AsEnumerable()
                .Where(n => n.Field<Int32>("id_parent_group") == parentGroupID)
                .Where(n => n.Field<bool?>(isVisible) == true)
                .OrderBy(n => n.Field<String>("group_name"));

            foreach (var group in childGroups)
            {
                var groupItem = new FolderParts()
                {
                    Name = localizedDataRowRepository.GetLocalizedValueString(group, "group_name"),
                    Items = new System.Collections.ObjectModel.ObservableCollection<Item>(),
                    Id = group.Field<Int32>("id_group")
                };

                folder.Items.Add(groupItem);
                PopulateTree(group.Field<Int32>("id_group"), groupItem);
            }
        }
    }
}
