/*
 * Builds the two-root tree shown in the structure palette: a main-database node filled from the
 * standard-project hierarchy, and a user node filled from the user's own folders. Both halves load
 * every row of their repositories once and then recurse through the in-memory lists by parent id.
 * A folder is attached to its parent only after its own recursion finishes and only if it ended up
 * with content, so empty branches are pruned. When polesOnly is set, structures are filtered by
 * the pole type list cached in TypesOfPoles and searchText is ignored; otherwise a non-blank
 * searchText keeps only structures having a matching part id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class TreeViewFactory
    {
        /// <summary>
        /// The user-database repositories supply folders, structures and parts for the user node;
        /// the MainDbRepos ones supply the main node.
        /// </summary>
        private readonly StructuresFoldersRepository userStructuresFoldersRepository;
        private readonly UserDbRepos.StructuresPartsRepository userStructuresPartsRepository;
        private readonly UserDbRepos.StructureRepository userStructureRepository;
        private readonly MainDbProvider mainDbProvider;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly StandardProjectsRepository standardProjectsRepository;
        private readonly MainDbRepos.StructureRepository mainStructureRepository;
        private readonly MainDbRepos.StructuresPartsRepository mainStructuresPartsRepository;
        private readonly StructuresLinksRepository mainStructuresLinksRepository;
        private readonly IMapper mapper;

        public TreeViewFactory(StructuresFoldersRepository userStructuresFoldersRepository, UserDbRepos.StructuresPartsRepository userStructuresPartsRepository, UserDbRepos.StructureRepository userStructureRepository, MainDbProvider mainDbProvider,
            StandardProjectsRepository standardProjectsRepository, IPreferencesRepository preferencesRepository, IObjectTypeRepository objectTypeRepository, MainDbRepos.StructureRepository mainStructureRepository,
            MainDbRepos.StructuresPartsRepository mainStructuresPartsRepository, StructuresLinksRepository mainStructuresLinksRepository, IMapper mapper)
        {
            this.userStructuresFoldersRepository = userStructuresFoldersRepository;
            this.userStructuresPartsRepository = userStructuresPartsRepository;
            this.userStructureRepository = userStructureRepository;
            this.mainDbProvider = mainDbProvider;
            this.standardProjectsRepository = standardProjectsRepository;
            this.preferencesRepository = preferencesRepository;
            this.objectTypeRepository = objectTypeRepository;
            this.mainStructureRepository = mainStructureRepository;
            this.mainStructuresPartsRepository = mainStructuresPartsRepository;
            this.mainStructuresLinksRepository = mainStructuresLinksRepository;
            this.mapper = mapper;
        }

        /// <summary>
        /// Cache for TypesOfPoles; filled on first read and never refreshed for the life of this
        /// factory.
        /// </summary>
        private List<string> typesOfPoles;
        public List<string> TypesOfPoles
        {
            get
            {
                if (typesOfPoles == null)
                {
                    typesOfPoles = objectTypeRepository.GetAllPoles();
                    return typesOfPoles;
                }
                else
                    return typesOfPoles;
            }
        }

        /// <summary>
        /// Returns a two-element collection: the main database node first, then the user node from
        /// CreateUserNode.
        /// </summary>
        public ObservableCollection<Item> CreateMainAndUserFolders(bool polesOnly, string searchText = "")
        {
            var allFolders = new ObservableCollection<Item>();
            var mainDbNode = new MainDB
            {
                Name = string.Format(Res_Strings.localDBname, mainDbProvider.DataBaseVersion),
                Items = new ObservableCollection<Item>(),
                IsExpanded = true
            };
            allFolders.Add(mainDbNode);

            var standardProjects = standardProjectsRepository.GetAll();
            // The second OrderBy becomes the primary key, so top folders are sorted by Number, and
            // LINQ's stable sort keeps equal Numbers in ImageIndex order.
            var topFolders = standardProjects.Where(n => n.ParentId == 0)
                                             .OrderBy(n => n.ImageIndex).OrderBy(n => n.Number);
            var allMainDbStructures = mainStructureRepository.GetAll();
            var allMainStructuresParts = mainStructuresPartsRepository.GetAll();
            var allMainStructuresLinks = mainStructuresLinksRepository.GetAll();

            // With a single top-level project, that project is skipped and its children are hung
            // directly under the main node, all collapsed.
            if (topFolders.Count() == 1)
            {
                // Here the keys are reversed from the top level: children sort by ImageIndex, with
                // equal ImageIndex kept in Number order.
                foreach (var folder in standardProjects.Where(n => n.ParentId == topFolders.First().Id)
                                                       .OrderBy(n => n.Number).OrderBy(n => n.ImageIndex))
                {
                    AddFolder(standardProjects, folder, mainDbNode, allMainDbStructures, allMainStructuresParts, allMainStructuresLinks, false, polesOnly, searchText);
                }
            }
            else
            {
                foreach (var project in topFolders)
                {
                    // The project whose Number matches the preferred location, compared
                    // case-insensitively via ToUpper, starts expanded; all others start collapsed.
                    if (project.Number.ToUpper() == preferencesRepository.GetPreferences().GlobalizedLocation.ToUpper())
                    {
                        AddFolder(standardProjects, project, mainDbNode, allMainDbStructures, allMainStructuresParts, allMainStructuresLinks, true, polesOnly, searchText);
                    }
                    else
                    {
                        AddFolder(standardProjects, project, mainDbNode, allMainDbStructures, allMainStructuresParts, allMainStructuresLinks, false, polesOnly, searchText);
                    }
                }
            }
            allFolders.Add(CreateUserNode( polesOnly, searchText));
            return allFolders;
        }

        /// <summary>
        /// Builds the expanded favourites root with Id 0, so user folders with ParentId 0 and
        /// structures with FolderId 0 sit directly under it.
        /// </summary>
        public FolderUserStructures CreateUserNode(bool polesOnly, string searchText)
        {
            var allUserFolders = mapper.Map<IEnumerable<FolderUserStructures>>(userStructuresFoldersRepository.GetAll());
            var allUserStructures = mapper.Map<IEnumerable<UserStructurePaletteViewModel>>(userStructureRepository.GetAll());
            var allUserStructuresParts = userStructuresPartsRepository.GetAll();

            // The warning flag is set when the user database already holds structures and the
            // alternative user database file is not in use.
            var isFirstLaunch = allUserStructures.Any() && !preferencesRepository.GetPreferences().UseAltUserDBFile;

            var userDbNode = new UserDataBase
            {
                Id = 0,
                Name = Res_Strings.Favorites,
                IsExpanded = true,
                ShowWarningMessage = isFirstLaunch
            };

            NestingUserNodes(userDbNode, allUserFolders, allUserStructures, allUserStructuresParts, polesOnly, searchText);

            return userDbNode;
        }

        /// <summary>
        /// Depth-first: resets parentFolder.Items, recurses into child folders sorted by name, then
        /// appends this folder's matching structures, so subfolders always precede structures.
        /// </summary>
        private void NestingUserNodes(FolderUserStructures parentFolder, IEnumerable<FolderUserStructures> allFolders,
                                      IEnumerable<UserStructurePaletteViewModel> allStructures, IEnumerable<Core.Entities.Models.UserDB.StructurePart> allStructuresParts, bool polesOnly, string searchText)
        {
            parentFolder.Items = new ObservableCollection<Item>();

            foreach (var folder in allFolders.Where(n => n.ParentId == parentFolder.Id).OrderBy(n => n.Name))
            {
                NestingUserNodes(folder, allFolders, allStructures, allStructuresParts, polesOnly, searchText);
                // A child folder is kept only if its recursion produced any folder or structure,
                // so a folder holding only empty subfolders is dropped too.
                if (folder.Items.Any())
                    parentFolder.Items.Add(folder);
            }

            IEnumerable<UserStructurePaletteViewModel> structuresToAdd;

            // Filter priority is polesOnly, then blank search (no filter), then search; user
            // structures are matched to parts by Name, and Contains is case-sensitive, e.g. search
            // "ab" matches part "xabc" but not "XAB".
            if (polesOnly)
                structuresToAdd = allStructures.Where(s => s.FolderId == parentFolder.Id && TypesOfPoles.Contains(s.ObjectType)).OrderBy(s => s.Name);
            else if (string.IsNullOrWhiteSpace(searchText))
                structuresToAdd = allStructures.Where(s => s.FolderId == parentFolder.Id).OrderBy(s => s.Name);
            else
                structuresToAdd = allStructures.Where(s => s.FolderId == parentFolder.Id &&
                                                            allStructuresParts.Any(r => r.StructureId == s.Name && r.PartId.Contains(searchText)))
                                               .OrderBy(s => s.Name);

            foreach (var structure in structuresToAdd)
                parentFolder.Items.Add(structure);
        }

        /// <summary>
        /// Creates the typed folder for one standard project, recurses into its subprojects, adds
        /// its filtered structures with their file links, and attaches it to parentFolder only if
        /// it ended up non-empty.
        /// </summary>
        private void AddFolder(IEnumerable<StandardProject> locallyVisibleFolders, StandardProject project, Item parentFolder, IEnumerable<Core.Entities.Models.MainDB.Structure> allStructures, IEnumerable<Core.Entities.Models.MainDB.StructurePart> allStructureParts, IEnumerable<StructureLink> allLinks, bool isExpanded, bool polesOnly, string searchText)
        {
            Item folder;
            // Unlisted ImageIndex values fall back to a plain Folder, the same type as index 3.
            switch (project.ImageIndex)
            {
                case 0:
                    folder = new FolderMV2();
                    break;
                case 1:
                    folder = new FolderMV();
                    break;
                case 2:
                    folder = new FolderLV();
                    break;
                case 3:
                    folder = new Folder();
                    break;
                case 12:
                    folder = new FolderRU(); //Россия
                    break;
                case 13:
                    folder = new FolderUA(); //Украина
                    break;
                case 14:
                    folder = new FolderKZ(); //Казахстан
                    break;
                case 15:
                    folder = new FolderPL(); //Польша
                    break;
                case 16:
                    folder = new FolderBY(); //Белорусь
                    break;
                case 17:
                    folder = new FolderAZ(); //Азербайджан
                    break;
                case 18:
                    folder = new FolderTR(); //Turkey
                    break;
                default:
                    folder = new Folder();
                    break;
            }

            // For Number "A1" and Name "Poles" the label becomes "A1 - Poles".
            folder.Name = project.Number + " - " + project.Name;
            folder.Items = new ObservableCollection<Item>();
            folder.IsExpanded = isExpanded;

            // Subfolders are built before structures, so they appear first in Items, and they
            // always start collapsed whatever isExpanded is for this folder.
            foreach (var subProject in locallyVisibleFolders.Where(n => n.ParentId == project.Id).OrderBy(n => n.Number).OrderBy(n => n.ImageIndex))
            {
                AddFolder(locallyVisibleFolders, subProject, folder, allStructures, allStructureParts, allLinks, false, polesOnly, searchText);
            }

            IEnumerable<Core.Entities.Models.MainDB.Structure> filteredStructures;

            // Same filter priority as the user tree, but main structures are keyed by Id for both
            // the pole type check (TypeId) and the part lookup.
            if (polesOnly)
                filteredStructures = allStructures.Where(o => o.StandardProjectId == project.Id && TypesOfPoles.Contains(o.TypeId));
            else if (string.IsNullOrWhiteSpace(searchText))
                filteredStructures = allStructures.Where(o => o.StandardProjectId == project.Id);
            else
                filteredStructures = allStructures.Where(s => s.StandardProjectId == project.Id &&
                                                              allStructureParts.Any(p => p.StructureId == s.Id && p.PartId.Contains(searchText)));

            // Structures are added in the order the repository returned them, with no sorting.
            if (filteredStructures.Count() > 0)
            {
                foreach (var structure in filteredStructures)
                {

                    var description = structure.Name;
                    // A blank or whitespace-only name is shown as the localized no-description
                    // text.
                    if (string.IsNullOrWhiteSpace(description))
                        description = Res_Strings.noDescription;

                    var structureInQuaraVel = new StructurePaletteViewModel
                    {
                        Name = structure.Id,
                        Description = description,
                        Files = new ObservableCollection<FileLink>(),
                        Image = structure.Image
                    };

                    folder.Items.Add(structureInQuaraVel);

                    foreach (var link in allLinks.Where(n => n.StructureId == structureInQuaraVel.Name))
                    {
                        string linkUrl = link.LinkUrl;
                        string linkText = link.LinkText;

                        // The file type comes from the extension of the link text, not the URL,
                        // lower-cased so ".PDF" and ".pdf" both map to FilePDF.
                        string fileExt = Path.GetExtension(linkText).ToLower();
                        var fileLink = new FileLink();
                        // Extensions other than .dwg, .pdf and .zip keep the plain FileLink
                        // created above.
                        switch (fileExt)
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
                        fileLink.Name = linkText;
                        fileLink.URI = linkUrl;
                        structureInQuaraVel.Files.Add(fileLink);
                    }
                }
            }

            // Only non-empty folders are attached, which also lets an empty subfolder vanish from
            // the palette entirely.
            if (folder.Items.Any())
            {
                parentFolder.Items.Add(folder);
            }
        }
    }
}
