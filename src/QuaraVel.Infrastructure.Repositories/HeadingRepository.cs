/*
 * Builds a HeadingMainDB from a specification heading row looked up by id, taking its display name
 * from the localized "heading" value and its Order from the row.
 */
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories
{
    public class HeadingRepository
    {
        private readonly QuaraVelDbContext dbContext;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;

        public HeadingRepository(QuaraVelDbContext dbContext, ILocalizedDataRowRepository localizedDataRowRepository)
        {
            this.dbContext = dbContext;
            this.localizedDataRowRepository = localizedDataRowRepository;
        }

        public HeadingMainDB GetHeading(int id)
        {
            var headingRow = dbContext.Context.specification_headings.FindByid_heading(id);

            // An unknown id yields a placeholder named "Not found" with no Id set and a large
            // Order, instead of null.
            if (headingRow == null)
            {
                return new HeadingMainDB()
                {
                    Name = "Not found",
                    Order = 9999999
                };
            }

            return new HeadingMainDB()
            {
                Id = id,
                Name = localizedDataRowRepository.GetLocalizedValueString(headingRow, "heading"),
                Order = headingRow.order
            };
        }
    }
}
