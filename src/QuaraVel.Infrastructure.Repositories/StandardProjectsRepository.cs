/*
 * Builds the palette tree of folders and structures from two sources: the main dataset
 * (standard_projects folder rows with their dwgobjects) and the user database (read through
 * Dapper). CreateMainAndUserFolders builds the main root by walking visible folder rows
 * recursively through AddFolder, then appends the favorites root from CreateUserNode.
 * CreateUserNode loads all user folders, structures and parts up front, and NestingUserNodes
 * arranges them in memory. Both walks filter the same way: polesOnly keeps pole types from the
 * cached TypesOfPoles, otherwise non-empty searchText keeps only structures with a part or element
 * id containing it. Folders left empty are dropped.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Linq;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Core.Entities;
using Dapper;
using System.Data;
using QuaraVel.Resources;
using System.IO;


namespace QuaraVel.Infrastructure.Repositories
{
    public class StandardProjectsRepository
    {
        private readonly QuaraVelDbContext dbContext;
        private readonly UserDbProvider userDbProvider;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly ITypesOfObjectsRepository typesOfObjectsRepository;

        /// <summary>
        /// Lazily filled on first read of TypesOfPoles and then reused by every later filter on
        /// this repository instance, so the pole types are fetched only once while they stay
        /// non-null.
        /// </summary>
        private List<string> typesOfPoles;
        public List<string> TypesOfPoles
        {
            get
            {
                if (typesOfPoles == null)
                {
                    typesOfPoles = typesOfObjectsRepository.GetAllPoles();
                    return typesOfPoles;
                }
                else
                {
                    return typesOfPoles;
                }
            }
        }


        public StandardProjectsRepository(QuaraVelDbContext dbContext,
                                          UserDbProvider userDbProvider,
                                          ILocalizedDataRowRepository localizedDataRowRepository,
                                          IPreferencesRepository preferencesRepository,
                                          ITypesOfObjectsRepository typesOfObjectsRepository)
        {
            this.dbContext = dbContext;
            this.userDbProvider = userDbProvider;
            this.localizedDataRowRepository = localizedDataRowRepository;
            this.preferencesRepository = preferencesRepository;
            this.typesOfObjectsRepository = typesOfObjectsRepository;
        }

        /// <summary>
        /// Returns a two-item collection: the main database root first, then the user favorites
        /// root. The same polesOnly and searchText filters are passed down to both trees.
        /// </summary>
        public ObservableCollection<Item> CreateMainAndUserFolders(bool polesOnly, string searchText = "")
        {
            var mainAndUserFolders = new ObservableCollection<Item>();

            Item Main_DB;

            // Local mode gets a root whose localized name includes the database version. Any other
            // mode gets a server root with a fixed name.
            if (dbContext.Mode == QuaraVelDbContextMode.Local)
            {
                Main_DB = new MainDB
                {
                    Name = string.Format(Res_Strings.localDBname, dbContext.DataBaseVersion),
                    Items = new ObservableCollection<Item>(),
                    IsExpanded = true,
                };
            }
            else
            {
                Main_DB = new MainDBServer
                {
                    Name = "mainserver.example",
                    Items = new ObservableCollection<Item>(),
                    IsExpanded = true,
                };
            }

            mainAndUserFolders.Add(Main_DB);

            var dataTable = dbContext.Context.standard_projects;
            // The visibility flag lives in a column whose name depends on localization, so the
            // name is resolved first and then read with Field<bool> below.
            var localizedColumnName = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dataTable, LocalizationType.Visibility);

            // LINQ to DataSet queries are deferred, so this filter runs again each time the query
            // is enumerated: in Count, First and every child lookup.
            var locallyVisibleFolders = dbContext.Context.standard_projects.Where(n => n.Field<bool>(localizedColumnName));

            var topFolders = locallyVisibleFolders
                                 .Where(n => n.parent_id == 0)
                                 .OrderBy(n => n.image_index)
                                 .ThenBy(n => n.number);

            // With exactly one visible top folder, that folder is skipped as a level and its
            // children attach directly to the root, all collapsed. Children here sort by number
            // and then image_index, unlike top folders, which sort by image_index first.
            if (topFolders.Count() == 1)
            {
                foreach (var row in locallyVisibleFolders.Where(n => n.parent_id == topFolders.First().id)
                                                         .OrderBy(n => n.number)
                                                         .ThenBy(n => n.image_index))
                {
                    AddFolder(locallyVisibleFolders, row, Main_DB, false, polesOnly, searchText);
                }
            }
            else
            {
                foreach (var row in topFolders)
                {
                    // The comparison is case-insensitive through ToUpper on both sides, so a
                    // number "abc" matches a GlobalizedLocation "ABC" and that top folder starts
                    // expanded. Every other top folder starts collapsed.
                    if (row.number.ToUpper() == preferencesRepository.GetPreferences().GlobalizedLocation.ToUpper())
                    {
                        AddFolder(locallyVisibleFolders, row, Main_DB, true, polesOnly, searchText);
                    }
                    else
                    {
                        AddFolder(locallyVisibleFolders, row, Main_DB, false, polesOnly, searchText);
                    }
                }
            }

            mainAndUserFolders.Add(CreateUserNode(polesOnly, searchText));

            return mainAndUserFolders;
        }

        /// <summary>
        /// The connection is disposed when the method returns. Dapper's Query buffers its results
        /// by default, so the three result sets can still be nested in memory inside the using
        /// block.
        /// </summary>
        public FolderUserStructures CreateUserNode(bool polesOnly, string searchText)
        {
            using (var connection = userDbProvider.NewConnectionToUserDb())
            {

                var sqlQuery1 = "SELECT * FROM StructuresFolders";
                var allFolders = connection.Query<FolderUserStructures>(sqlQuery1);

                // Id is copied into both Name and Description. Name is what NestingUserNodes later
                // matches against StructuresParts.StructureId during a search.
                var sqlQuery2 = "SELECT Id as Name, Id as Description, ObjectType, FolderId FROM Structures";
                var allStructures = connection.Query<UserStructurePaletteViewModel>(sqlQuery2);

                var sqlQuery3 = "SELECT * FROM StructuresParts";
                var allStructuresParts = connection.Query<StructurePartUserDB>(sqlQuery3);

                // The warning flag is set only when the user database holds at least one structure
                // and the UseAltUserDBFile preference is off.
                var ShowWarningMessage = allStructures.Any() && !preferencesRepository.GetPreferences().UseAltUserDBFile;

                // The root has Id 0, so user folders with ParentId 0 and structures with FolderId
                // 0 attach directly under favorites.
                var Favorites = new UserDataBase
                {
                    Id = 0,
                    Name = Res_Strings.Favorites,
                    IsExpanded = true,
                    ShowWarningMessage = ShowWarningMessage
                };

                NestingUserNodes(Favorites, allFolders, allStructures, allStructuresParts, polesOnly, searchText);


                return Favorites;
            }
        }


        /// <summary>
        /// Replaces parentFolder.Items and fills it depth-first. Child folders come first, sorted
        /// by name, and each is kept only if its own recursion left it non-empty. Matching
        /// structures follow, sorted by name.
        /// </summary>
        private void NestingUserNodes(FolderUserStructures parentFolder, IEnumerable<FolderUserStructures> allFolders, IEnumerable<UserStructurePaletteViewModel> allStructures, IEnumerable<StructurePartUserDB> allStructuresParts, bool polesOnly, string searchText)
        {
            parentFolder.Items = new ObservableCollection<Item>();

            foreach (var folder in allFolders.Where(n => n.ParentId == parentFolder.Id)
                                             .OrderBy(n => n.Name))
            {
                // The recursive call must run before the Any check, because it is this call that
                // fills folder.Items.
                NestingUserNodes(folder, allFolders, allStructures, allStructuresParts, polesOnly, searchText);

                if (folder.Items.Any())
                    parentFolder.Items.Add(folder);
            }


            IEnumerable<UserStructurePaletteViewModel> userStructures = null;

            // polesOnly takes precedence: when it is true, searchText is ignored entirely.
            if (polesOnly)
            {
                userStructures = allStructures.Where(s => s.FolderId == parentFolder.Id && TypesOfPoles.Contains(s.ObjectType)).OrderBy(s => s.Name);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(searchText))
                {
                    userStructures = allStructures.Where(s => s.FolderId == parentFolder.Id).OrderBy(s => s.Name);
                }
                else
                {
                    // string.Contains is ordinal and case-sensitive, so a part id "AB-1" matches
                    // the search "B-1" but not "b-1".
                    userStructures = allStructures.Where(s => s.FolderId == parentFolder.Id && allStructuresParts.Any(r => r.StructureId == s.Name && r.PartId.Contains(searchText))).OrderBy(s => s.Name);
                }
            }

            foreach (var structure in userStructures)
            {
                parentFolder.Items.Add(structure);
            }
        }

        /// <summary>
        /// Builds one folder node for a standard_projects row, recurses into its visible child
        /// rows, and attaches the row's structures and their file links. The node is added to
        /// parentFolder only if it ends up with at least one item.
        /// </summary>
        private void AddFolder(EnumerableRowCollection<lepDataSet.standard_projectsRow> locallyVisibleFolders,
                               lepDataSet.standard_projectsRow row,
                               Item parentFolder,
                               bool isExpanded,
                               bool polesOnly,
                               string searchText)
        {

            Item currentFolder;
            // image_index selects the folder subclass. Values without a case, like 3, produce a
            // plain Folder.
            switch (row.image_index)
            {
                case 0:
                    currentFolder = new FolderMV2();
                    break;

                case 1:
                    currentFolder = new FolderMV();
                    break;

                case 2:
                    currentFolder = new FolderLV();
                    break;

                case 3:
                    currentFolder = new Folder();
                    break;

                case 12:
                    currentFolder = new FolderRU();
                    break;

                case 13:
                    currentFolder = new FolderUA();
                    break;

                case 14:
                    currentFolder = new FolderKZ();
                    break;

                case 15:
                    currentFolder = new FolderPL();
                    break;

                case 16:
                    currentFolder = new FolderBY();
                    break;

                case 17:
                    currentFolder = new FolderAZ();
                    break;

                case 18:
                    currentFolder = new FolderTR();
                    break;

                default:
                    currentFolder = new Folder();
                    break;
            }

            // The display name joins number and name: number "10" and name "Poles" give "10 -
            // Poles".
            currentFolder.Name = row.number + " - " + row.name;
            currentFolder.Items = new ObservableCollection<Item>();
            currentFolder.IsExpanded = isExpanded;

            // Child folders are built before structures, so nested folders come before structures
            // in Items. Children always start collapsed.
            foreach (var childRow in locallyVisibleFolders.Where(n => n.parent_id == row.id)
                                                          .OrderBy(n => n.number)
                                                          .ThenBy(n => n.image_index))
            {
                AddFolder(locallyVisibleFolders, childRow, currentFolder, false, polesOnly, searchText);
            }

            EnumerableRowCollection<lepDataSet.dwgobjectsRow> structures;

            if (polesOnly)
            {
                // Pole filtering matches each dwgobject's id_type against the cached pole type
                // list.
                structures = dbContext.Context.dwgobjects.Where(o => o.id_standard_project == row.id && TypesOfPoles.Contains(o.id_type));
            }
            else
            {
                if (string.IsNullOrWhiteSpace(searchText))
                {
                    structures = dbContext.Context.dwgobjects.Where(n => n.id_standard_project == row.id);
                }
                else
                {
                    // With a search, an object is kept only if at least one of its
                    // dwgobjects_elements rows has an id_element containing the text, again as an
                    // ordinal, case-sensitive match.
                    structures = dbContext.Context.dwgobjects.Where(o => o.id_standard_project == row.id)
                                                             .Where(o => dbContext.Context.dwgobjects_elements.Any(e => e.id_dwgobject == o.id && e.id_element.Contains(searchText)));
                }
            }

            if (structures.Count() > 0)
            {
                foreach (var dwg in structures)
                {
                    var description = dwg.fullName;

                    // A null, empty or whitespace fullName is replaced by the localized
                    // no-description text.
                    if (string.IsNullOrWhiteSpace(description))
                        description = Res_Strings.noDescription;

                    var structure = new StructurePaletteViewModel
                    {
                        Name = dwg.id,
                        Description = description,
                        Files = new ObservableCollection<FileLink>(),
                        Image = dwg.image
                    };

                    currentFolder.Items.Add(structure);

                    // Links are matched on id_dwgobject against structure.Name, which holds the
                    // dwgobject's id.
                    foreach (var link in dbContext.Context.dwgobjects_links.Where(n => n.id_dwgobject == structure.Name))
                    {
                        string uri = link.link_url;
                        string name = link.link_text;
                        // The file type comes from the extension of link_text, not link_url, and
                        // is lowercased so ".PDF" maps to FilePDF. Extensions other than .dwg,
                        // .pdf and .zip keep the plain FileLink created below.
                        string extension = Path.GetExtension(name).ToLower();

                        FileLink fileLink = new FileLink();

                        switch (extension)
                        {
                            case ".dwg":
                                fileLink = new FileDWG();
                                break;

                            case ".pdf":
                                fileLink = new FilePDF();
                                break;

                            case ".zip":
                                fileLink = new FileZIP();
                                break;
                        }

                        fileLink.Name = name;
                        fileLink.URI = uri;

                        structure.Files.Add(fileLink);
                    }
                }
            }

            // A folder whose subfolders were all dropped and which has no structures is dropped
            // too, so the emptiness cascades upward.
            if (currentFolder.Items.Any())
                parentFolder.Items.Add(currentFolder);
        }


        /// <summary>
        /// Maps every standard_projects row, ignoring visibility, to "number - name".
        /// Dictionary.Add throws if two rows share an id.
        /// </summary>
        public Dictionary<int, string> GetAllStandardProjects()
        {
            var standardProjectsDictionary = new Dictionary<int, string>();

            var standard_projects = dbContext.Context.standard_projects;
            foreach (DataRow row in standard_projects.Rows)
            {
                standardProjectsDictionary.Add(row.Field<int>("id"), string.Format("{0} - {1}", row.Field<string>("number"), row.Field<string>("name")));
            }

            return standardProjectsDictionary;
        }


        /// <summary>
        /// Includes only rows with use_in_lop set. Rows are ordered by number as a string, so "10"
        /// sorts before "9".
        /// </summary>
        public List<string> GetNamesOfStandardProjects()
        {
            var names = dbContext.Context.standard_projects
                                 .Where(n => n.use_in_lop)
                                 .OrderBy(n => n.number)
                                 .Select(n => n.number + " - " + n.name)
                                 .ToList();
            return names;
        }


        /// <summary>
        /// Refused in local mode. Otherwise it adds a row, pushes it to the remote database,
        /// reloads, and returns the largest id in the reloaded table.
        /// </summary>
        public int? CreateTempStandardProject(string number, string name)
        {
            if (dbContext.Mode == QuaraVelDbContextMode.Local)
            {
                throw new InvalidOperationException("Сначала подключитесь к серверу в сети");
            }

            dbContext.Context.standard_projects.Addstandard_projectsRow(718, number, name, false, 2, false, true, true, true, true, true, true, true, true);
            // Saving must come before reloading, or the reload would not contain the new row.
            dbContext.SaveToRemoteDatabase();
            dbContext.LoadFromRemoteDatabase();

            return dbContext.Context.standard_projects.Max(e => e.id);
        }
    }
}
