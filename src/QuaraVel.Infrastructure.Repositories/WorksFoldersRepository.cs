/*
 * Reads the flat WorksFolders table from the user database and rebuilds it as a tree under a
 * synthetic root folder with Id 0 and the localized user-works name. RecursiveNesting attaches
 * each folder whose ParentId equals the current folder's Id, then descends into it. Siblings are
 * ordered by name with the natural comparator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.Repositories
{
    public class WorksFoldersRepository
    {
        private readonly QuaraVelDbContext context;
        private readonly UserDbProvider userDbProvider;
        private readonly NaturalComparator comparator = new NaturalComparator();

        public WorksFoldersRepository(QuaraVelDbContext context, UserDbProvider userDbProvider)
        {
            this.context = context;
            this.userDbProvider = userDbProvider;
        }

        public FolderWorks GetNestedFolders()
        {
            using (var connection = userDbProvider.NewConnectionToUserDb())
            {
                var sql = "SELECT * FROM WorksFolders";
                var allFolders = connection.Query<FolderWorks>(sql);

                // The root has Id 0, so folders whose ParentId is 0 become its top-level children.
                var folderUserWorks = new FolderUserWorks
                {
                    Id = 0,
                    Name = Res_Strings.w_UserWorks,
                    IsExpanded = true
                };
                RecursiveNesting(folderUserWorks, allFolders);

                return folderUserWorks;
            }
        }

        private void RecursiveNesting(FolderWorks parentFolder, IEnumerable<FolderWorks> allFolders)
        {
            // The query is deferred, so both Any and the foreach below run the filter and sort
            // over allFolders.
            var nestedFolders = allFolders.Where(n => n.ParentId == parentFolder.Id).OrderBy(n => n.Name, comparator);
            if (nestedFolders.Any())
            {
                // Items is created only when children exist, so a leaf folder keeps whatever Items
                // value it already had.
                parentFolder.Items = new ObservableCollection<Item>();
            }

            foreach (var nestedFolder in nestedFolders)
            {
                parentFolder.Items.Add(nestedFolder);
                // Depth-first: a folder's whole subtree is built before its next sibling is added.
                RecursiveNesting(nestedFolder, allFolders);
            }
        }
    }
}
