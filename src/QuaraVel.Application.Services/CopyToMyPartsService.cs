/*
 * Copies one part into the user's own part store, either from main-database information or as a
 * placeholder record. Copy ignores blank ids. It warns and stops if the user repository already
 * holds that id. Otherwise it builds a Part from the looked-up info or from defaults, inserts it,
 * and confirms in a message box.
 */
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Resources;
using System.Windows;

namespace QuaraVel.Application.Services
{
    public class CopyToMyPartsService : ICopyToMyPartsService
    {
        private readonly PartRepository userPartRepository;
        private readonly PartFactory partFactory;

        public CopyToMyPartsService(PartRepository userPartRepository, PartFactory partFactory)
        {
            this.userPartRepository = userPartRepository;
            this.partFactory = partFactory;
        }

        public void Copy(string partId)
        {
            if (string.IsNullOrWhiteSpace(partId))
                return;

            // The duplicate check runs before any lookup, so an existing user part is never
            // inserted a second time; the warning message includes the id.
            if (userPartRepository.Get(partId) != null)
            {
                MessageBox.Show(string.Format(Res_Strings.parts_copyWarning, partId), Res_Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var partInfo = partFactory.GetPartInfoFromMainDb(partId);
            if (partInfo != null)
            {
                Part part = new Part
                {
                    Id = partInfo.Id,
                    LongName = partInfo.Name,
                    Code = partInfo.Code,
                    Supplier = partInfo.Supplier,
                    Unit = partInfo.Unit,
                    Weight = partInfo.Weight,
                    UseInLop = partInfo.UseInLop,
                    HeadingId = partInfo.HeadingId
                };
                userPartRepository.Insert(new[] { part });
            }
            else
            {
                // If the main database has no match, a placeholder is stored: the id doubles as
                // its name, code and supplier are empty, weight and heading are zero, and the unit
                // is pieces.
                Part part = new Part
                {
                    Id = partId,
                    LongName = partId,
                    Code = "",
                    Supplier = "",
                    Unit = Res_Strings.units_pcs,
                    Weight = 0,
                    UseInLop = false,
                    HeadingId = 0
                };
                userPartRepository.Insert(new[] { part });
            }
            // Both insert branches reach this success message.
            MessageBox.Show(string.Format(Res_Strings.parts_copySuccess, partId), Res_Strings.Information, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
