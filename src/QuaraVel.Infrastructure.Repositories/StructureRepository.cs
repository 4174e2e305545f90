/*
 * Builds Structure objects from CAD-side StructureCadModel data and reads and writes structure
 * records in two stores: the in-memory dataset behind dbContext and a separate user database
 * queried through Dapper. GetStructure takes the model's header fields, resolves the object type,
 * parts and works through the injected repositories, and optionally fills database-side
 * description, project and drawing values. GetStructureCadModel produces such a model from
 * dwgobjects rows, merging repeated elements. Those database-side values come from
 * FindStructureRow, which tries name predicates from strict to loose, first inside visible folders
 * under the current location and then across all visible folders. Each user-database method opens
 * its own connection, and writes and deletes run in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;
using System.Collections.ObjectModel;
using QuaraVel.Resources;
using Dapper;

namespace QuaraVel.Infrastructure.Repositories
{
    public class StructureRepository
    {
        private readonly QuaraVelDbContext dbContext;
        private readonly UserDbProvider userDbProvider;
        /// <summary>
        /// Used only to print warnings, never to stop processing.
        /// </summary>
        private readonly ICommandLine cadCommandLine;
        private readonly ITypesOfObjectsRepository typesOfObjectsRepository;
        private readonly PartRepository partRepository;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;
        private readonly WorkRepository workRepository;

        public StructureRepository(QuaraVelDbContext dbContext, UserDbProvider userDbProvider, ICommandLine cadCommandLine, ITypesOfObjectsRepository typesOfObjectsRepository, PartRepository partRepository, 
            IPreferencesRepository preferencesRepository, ILocalizedDataRowRepository localizedDataRowRepository, WorkRepository workRepository)
        {
            this.dbContext = dbContext;
            this.userDbProvider = userDbProvider;
            this.cadCommandLine = cadCommandLine;
            this.typesOfObjectsRepository = typesOfObjectsRepository;
            this.partRepository = partRepository;
            this.preferencesRepository = preferencesRepository;
            this.localizedDataRowRepository = localizedDataRowRepository;
            this.workRepository = workRepository;
        }

        /// <summary>
        /// Copies the model's header fields, then fills the database values, type, parts and works.
        /// fillProjectInfo and fillWorks let callers skip those lookups.
        /// </summary>
        public Structure GetStructure(StructureCadModel model, bool fillProjectInfo = true, bool fillWorks = true)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            var result = new Structure
            {
                Handle = model.Handle,
                Name = model.Name,
                Number = model.Number,
                BlockName = model.BlockName,
                X = model.X,
                Y = model.Y,
                Z = model.Z,
                MultilineNameIsAllowed = model.NameIsMTextAttribute,
                DescriptionUserValue = model.DescriptionUserValue,
                ProjectUserValue = model.ProjectUserValue,
                DrawingUserValue = model.DrawingUserValue,
                OverrideDescription = model.OverrideDescription,
                OverrideProject = model.OverrideProject,
                OverrideDrawing = model.OverrideDrawing,
                SchemeSymbol = model.SchemeSymbol
            };

            if (fillProjectInfo)
            {
                // Each of these three getters runs FindStructureRow on its own, so the same name
                // search is done three times.
                result.DescriptionDbValue = GetStructureDescription(result.Name_firstRow);
                result.ProjectDbValue = GetStructureStandardProjectName(result.Name_firstRow);
                result.DrawingDbValue = GetStructureDrawingNumber(result.Name_firstRow);
            }

            // An unknown type does not abort the build. The substitute type returned by the
            // repository is still assigned, and only a warning naming the structure and the
            // substitute is written.
            var objType = typesOfObjectsRepository.Get(model.ObjectType);
            if (objType.IsUnknownObjectType)
                cadCommandLine.WriteMessage(String.Format("Не удалось определить тип объекта '{0}'. Заменено на '{1} - {2}'",
                    result.Name, objType.ID, objType.LocalizedName));
            result.ObjectType = objType;

            var parts = new ObservableCollection<Part>();
            // Parts that resolve to the same ID_element are merged into the first one by adding
            // quantities. For example, entries of 2 and 3 for one element give a single part with
            // 5. IsOn and Comment of the later duplicates are dropped.
            foreach (PartCadModel part in model.Parts)
            {
                var readPart = partRepository.GetPart(part.Id, part.Quantity, part.IsOn, part.Comment);
                var existedPart = parts.Select(n => n).Where(n => n.ID_element == readPart.ID_element);

                if (existedPart.Any())
                {
                    existedPart.First(n => n.ID_element == readPart.ID_element).Quantity += readPart.Quantity;
                    continue;
                }

                parts.Add(readPart);
            }
            // LINQ OrderBy is a stable sort, so the second OrderBy decides the order and
            // ID_element only breaks ties. Parts (B, 1), (A, 2), (C, 1) end up as B, C, A.
            foreach (var part in parts.OrderBy(n => n.ID_element).OrderBy(n => n.TargetHeaderOrder))
                result.Parts.Add(part);


            if (fillWorks)
            {
                // Works are not merged. Repeated work ids stay as separate entries, unlike parts.
                foreach (var work in model.Works)
                {
                    var readWork = workRepository.GetWork(work.Id, work.Quantity);

                    result.Works.Add(readWork);
                }
            }

            return result;
        }

        /// <summary>
        /// Rows.Contains checks the table's primary key. An unknown id throws KeyNotFoundException
        /// before any row is read.
        /// </summary>
        public StructureCadModel GetStructureCadModel(string id)
        {
            if (!dbContext.Context.dwgobjects.Rows.Contains(id))
                throw new KeyNotFoundException(String.Format(Res_Strings.err_UnknownDwgobject, id));

            var dwgObject = dbContext.Context.dwgobjects.First(n => n.id == id);

            // Handle and Number start empty and Name is the dataset id. Callers needing
            // drawing-specific values must set them afterwards.
            var result = new StructureCadModel
            {
                Handle = "",
                Name = id,
                Number = "",
                ObjectType = dwgObject.id_type,
                BlockName = dwgObject.id_blockname,
                SchemeSymbol = dwgObject.id_schemesymbol
            };

            var dwgElementsRows = dbContext.Context.dwgobjects_elements.AsEnumerable().Where(n => n.Field<string>("id_dwgobject") == id);
            // A missing element list only writes a warning. The model is still returned, with no
            // parts.
            if (dwgElementsRows.Count() <= 0)
                cadCommandLine.WriteMessage(String.Format(Res_Strings.err_BOMnotFound, result.Name));

            foreach (var row in dwgElementsRows)
            {
                var part = new PartCadModel()
                {
                    Id = row.Field<string>("id_element"),
                    Quantity = row.Field<double>("count"),
                    IsOn = true,
                    Comment = string.Empty
                };

                // Merges repeated element rows by Id and sums their counts, the same way
                // GetStructure merges parts.
                var existedPart = result.Parts.Where(n => n.Id == part.Id);

                if (existedPart.Any())
                {
                    existedPart.First(n => n.Id == part.Id).Quantity += part.Quantity;
                    continue;
                }

                result.Parts.Add(part);
            }

            return result;
        }

        /// <summary>
        /// Returns null when no structure row matches. Otherwise it returns the structure with its
        /// parts and works loaded over the same connection. The connection is not opened
        /// explicitly; Dapper opens and closes it around each query.
        /// </summary>
        public StructureUserDB GetUserStructureModel(string id)
        {
            StructureUserDB structure;

            using (var conn = userDbProvider.NewConnectionToUserDb())
            {
                // Aliases the Id column as Name so Dapper maps it onto StructureUserDB.Name, the
                // property SaveStructureUserDB writes back as Id.
                const string structureSqlQuery = "SELECT Id as Name, FolderId, ObjectType, BlockName, DescriptionUserValue, DrawingUserValue, ProjectUserValue, OverrideDescription, OverrideDrawing, OverrideProject, SchemeSymbol FROM Structures WHERE Name = @Id";

                structure = conn.QueryFirstOrDefault<StructureUserDB>(structureSqlQuery, new { Id = id });
                if (structure == null)
                    return null;

                const string partsSqlQuery = "SELECT * FROM StructuresParts WHERE StructureId = @Id";

                foreach (var part in conn.Query<PartUserDB>(partsSqlQuery, new { Id = id }))
                {
                    structure.Parts.Add(part);
                }

                const string worksSqlQuery = "SELECT * FROM StructuresWorks WHERE StructureId = @Id";

                foreach (var work in conn.Query<WorkUserDB>(worksSqlQuery, new { Id = id }))
                {
                    structure.Works.Add(work);
                }
            }

            return structure;
        }

        /// <summary>
        /// True when any Structures row has this Id. The row itself is read only to test for null.
        /// </summary>
        public bool CheckStructureInUserDB(string id)
        {
            using (var conn = userDbProvider.NewConnectionToUserDb())
            {
                const string sqlQuery = "SELECT * FROM Structures WHERE Id = @Id";

                var structure = conn.QueryFirstOrDefault<StructureUserDB>(sqlQuery, new { Id = id });
                if (structure == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only inserts. The structure row, each part row and each work row share one transaction,
        /// so a failure at any step leaves none of them stored.
        /// </summary>
        public void SaveStructureUserDB(StructureUserDB structure)
        {
            using (var conn = userDbProvider.NewConnectionToUserDb())
            {
                // The connection must be open before BeginTransaction. Every Execute below passes
                // the transaction so all statements belong to it.
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        const string structureSqlQuery = "INSERT INTO Structures (Id, ObjectType, BlockName, DescriptionUserValue, DrawingUserValue, ProjectUserValue, OverrideDescription, OverrideDrawing, OverrideProject, SchemeSymbol) VALUES (@Name, @ObjectType, @BlockName, @DescriptionUserValue, @DrawingUserValue, @ProjectUserValue, @OverrideDescription, @OverrideDrawing, @OverrideProject, @SchemeSymbol)";

                        conn.Execute(structureSqlQuery, structure, transaction);

                        const string partsSqlQuery = "INSERT INTO StructuresParts (StructureId, PartId, Quantity, UseInTheBOM, Comment) VALUES (@StructureId, @PartId, @Quantity, @UseInTheBOM, @Comment)";

                        foreach (PartUserDB part in structure.Parts)
                        {
                            // Child rows are keyed by structure.Name, the same value inserted as
                            // the structure's Id.
                            var partStructureDb = new
                            {
                                StructureId = structure.Name,
                                PartId = part.PartId,
                                Quantity = part.Quantity,
                                UseInTheBOM = part.UseInTheBOM,
                                Comment = part.Comment
                            };

                            conn.Execute(partsSqlQuery, partStructureDb, transaction);
                        }

                        const string worksSqlQuery = "INSERT INTO StructuresWorks (StructureId, Id, Quantity) VALUES (@StructureId, @Id, @Quantity)";

                        foreach (WorkUserDB work in structure.Works)
                        {
                            var workStructureDb = new
                            {
                                StructureId = structure.Name,
                                Id = work.Id,
                                Quantity = work.Quantity
                            };

                            conn.Execute(worksSqlQuery, workStructureDb, transaction);
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        // Rolls back before rethrowing, so the caller sees the original exception
                        // and no partial structure remains.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the part and work rows, then the structure row, committing all three together.
        /// An id with no rows deletes nothing and still commits.
        /// </summary>
        public void DeleteStructureUserDB(string id)
        {
            using (var conn = userDbProvider.NewConnectionToUserDb())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    try
                    {
                        const string partsSqlQuery = "DELETE from StructuresParts WHERE StructureId = @Id";
                        const string worksSqlQuery = "DELETE from StructuresWorks WHERE StructureId = @Id";
                        const string structureSqlQuery = "DELETE from Structures WHERE Id = @Id";

                        conn.Execute(partsSqlQuery, new { Id = id }, transaction);
                        conn.Execute(worksSqlQuery, new { Id = id }, transaction);
                        conn.Execute(structureSqlQuery, new { Id = id }, transaction);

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
        /// Looks the group up by primary key. A missing group gives false; otherwise the use_in_lop
        /// flag is returned.
        /// </summary>
        public bool ItIsGroupForListOfPoles(int idGroup)
        {
            DataRow row = dbContext.Context.groups_of_elements.Rows.Find(idGroup);

            if (row == null)
                return false;

            return row.Field<bool>("use_in_lop");
        }

        /// <summary>
        /// Returns an empty string both when no row matches and when the row has no full name, so
        /// callers never get null.
        /// </summary>
        public string GetStructureDescription(string StructureNameFirstRow)
        {
            var row = FindStructureRow(StructureNameFirstRow);

            if (row == null)
                return string.Empty;

            if (row.fullName == null)
                return string.Empty;

            return row.fullName;
        }

        public string GetStructureDrawingNumber(string StructureNameFirstRow)
        {
            var row = FindStructureRow(StructureNameFirstRow);

            if (row == null)
                return string.Empty;

            if (row.drawing_number == null)
                return string.Empty;

            return row.drawing_number;
        }

        /// <summary>
        /// Starts from the matched row's folder and walks up through parent_id until it finds a
        /// folder with use_in_lop set, then returns "number - name".
        /// </summary>
        public string GetStructureStandardProjectName(string StructureNameFirstRow)
        {
            var row = FindStructureRow(StructureNameFirstRow);

            if (row == null)
                return string.Empty;

            var id_standard_project = row.id_standard_project;
            var projectRow = dbContext.Context.standard_projects.FindByid(id_standard_project);

            if (projectRow == null)
                return string.Empty;

            // The walk stops at a root folder (parent_id 0) or when a parent cannot be found,
            // since the null-conditional comparison is then false. For example, folder 7 (flag
            // off, parent 3) moves to folder 3; if 3 has the flag, its number and name are
            // returned.
            while (projectRow?.use_in_lop == false && projectRow?.parent_id != 0)
                projectRow = dbContext.Context.standard_projects.FindByid(projectRow.parent_id);

            // Reaching the root, or a missing parent, without a flagged folder yields an empty
            // string.
            if (projectRow != null && projectRow.use_in_lop)
                return projectRow.number + " - " + projectRow.name;

            return string.Empty;
        }

        /// <summary>
        /// В первую очередь ищет в видимых папках, вложенных в папку текущего местоположения.
        /// Если ничего не найдено, ищется по всем видимым папкам.
        /// </summary>
        private lepDataSet.dwgobjectsRow FindStructureRow(string StructureNameFirstRow)
        {
            // Blank names return null, which the public getters turn into empty strings.
            if (String.IsNullOrWhiteSpace(StructureNameFirstRow))
                return null;

            // Predicates run from strict to loose, and each is tried against every row in scope
            // before the next. An exact match anywhere therefore beats a prefix match. For "A1+B"
            // the last predicate searches for ids starting with "A1".
            var searchList = new List<Func<lepDataSet.dwgobjectsRow, bool>>
            {
                n => n.id == StructureNameFirstRow,
                n => n.id.StartsWith(StructureNameFirstRow + " "),
                n => n.id.StartsWith(StructureNameFirstRow + "_"),
                n => n.id.StartsWith(StructureNameFirstRow),
                n => n.id.StartsWith(StructureNameFirstRow.Split('+').First().Trim())
            };

            // The visibility flag's column name is resolved through the localization repository,
            // so the filter reads whichever column that returns.
            var localizedVisibleColumnName = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible",
                dbContext.Context.standard_projects, LocalizationType.Synonyms);
            var locallyVisibleFolders = dbContext.Context.standard_projects.Where(n => n.Field<bool>(localizedVisibleColumnName));
            var globalizedLocation = preferencesRepository.GetPreferences().GlobalizedLocation;
            // Matches the folder number against the location preference ignoring case.
            // FirstOrDefault on ids gives 0 when nothing matches, and 0 skips the scoped search.
            var selectedFolderId = dbContext.Context.standard_projects.Where(n => n.number.ToUpper() == globalizedLocation.ToUpper()).Select(n => n.id).FirstOrDefault();

            if (selectedFolderId != 0)
            {
                // The list holds the selected folder itself plus its visible descendants, so rows
                // directly in the selected folder are searched even if it is not flagged visible.
                var nestedVisibleFoldersIds = GetNestedIdsAsOneCollection(selectedFolderId, locallyVisibleFolders);
                foreach (var searchPredicat in searchList)
                {
                    var visibleResult = dbContext.Context.dwgobjects.Where(n => nestedVisibleFoldersIds.Contains(n.id_standard_project)).FirstOrDefault(searchPredicat);
                    if (visibleResult != null)
                        return visibleResult;
                }
            }

            // Starting from 0 collects folders reachable from the root through visible parents
            // only. A visible folder under a hidden one is not reached.
            var allVisibleFoldersIds = GetNestedIdsAsOneCollection(0, locallyVisibleFolders);
            foreach (var searchPredicat in searchList)
            {
                var result = dbContext.Context.dwgobjects.Where(n => allVisibleFoldersIds.Contains(n.id_standard_project)).FirstOrDefault(searchPredicat);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Depth-first recursion that returns parentId followed by every visible descendant.
        /// Recursion follows only folders in locallyVisibleFolders, so hidden folders cut off their
        /// whole subtree.
        /// </summary>
        private List<int> GetNestedIdsAsOneCollection(int parentId, EnumerableRowCollection<lepDataSet.standard_projectsRow> locallyVisibleFolders)
        {
            var result = new List<int>() { parentId };
            foreach (var nId in locallyVisibleFolders.Where(n => n.parent_id == parentId).Select(n => n.id))
                foreach (var nestedId in GetNestedIdsAsOneCollection(nId, locallyVisibleFolders))
                    result.Add(nestedId);
            return result;
        }

        /// <summary>
        /// Null or blank ids return false without a lookup. Otherwise this is the same primary-key
        /// test GetStructureCadModel performs before reading a row.
        /// </summary>
        public bool StructureIsContainedInDatabase(string id)
        {
            if (Object.ReferenceEquals(id, null) || String.IsNullOrWhiteSpace(id))
                return false;

            return dbContext.Context.dwgobjects.Rows.Contains(id);
        }
    }
}
