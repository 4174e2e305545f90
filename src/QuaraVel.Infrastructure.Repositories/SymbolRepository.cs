/*
 * Lists the id_blockname value of every row in the blocks table of the context's dataset, in row
 * order.
 */
using System.Collections.Generic;
using System.Data;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories
{
    public class SymbolRepository
    {
        private readonly QuaraVelDbContext _dbContext;

        public SymbolRepository(QuaraVelDbContext dbContext)
        {
            _dbContext = dbContext;
        }


        public List<string> GetAllSymbols()
        {
            var result = new List<string>();

            // An empty blocks table yields an empty list rather than null.
            foreach (DataRow block in _dbContext.Context.blocks.Rows)
            {
                result.Add(block.Field<string>("id_blockname"));
            }
            return result;
        }
    }
}
