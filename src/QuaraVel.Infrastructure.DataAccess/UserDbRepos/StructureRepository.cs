/*
 * Reads, inserts and deletes structures in the user database. A row in Structures owns child rows
 * in StructuresParts and StructuresWorks, keyed by StructureId. GetRaw returns only the Structures
 * row. Get also fills Parts and Works through StructuresPartsRepository and
 * StructureWorkRepository. Insert and Delete write the parent and child rows inside one
 * transaction on one connection. On any exception they roll back and rethrow, so no partial rows
 * from that call remain.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data;
using QuaraVel.Core.Entities.Models.UserDB;
using Structure = QuaraVel.Core.Entities.Models.UserDB.Structure;
using QuaraVel.Core.Entities;

namespace QuaraVel.Infrastructure.DataAccess.UserDbRepos
{
    public class StructureRepository
    {
        private readonly UserDbProvider userDbProvider;
        private readonly StructuresPartsRepository structuresPartsRepository;
        private readonly StructureWorkRepository structureWorkRepository;

        public StructureRepository(UserDbProvider userDbProvider, StructuresPartsRepository structuresPartsRepository, StructureWorkRepository structureWorkRepository)
        {
            this.userDbProvider = userDbProvider;
            this.structuresPartsRepository = structuresPartsRepository;
            this.structureWorkRepository = structureWorkRepository;
        }

        public IEnumerable<Structure> GetAll()
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Structures";
                return conn.Query<Structure>(sql);
            }
        }

        /// <summary>
        /// Returns only the Structures row, or null. Parts and Works are not loaded here.
        /// </summary>
        public Structure GetRaw(string id)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Structures WHERE Id = @Id";
                return conn.QueryFirstOrDefault<Structure>(sql, new { Id = id });
            }
        }

        public Structure Get(string id)
        {
            Structure structure;
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                var sql = "SELECT * FROM Structures WHERE Id = @Id";
                structure = conn.QueryFirstOrDefault<Structure>(sql, new { Id = id });
                // An unknown id returns here, before any child lookups run.
                if (structure == null) return null;
            }

            // The child queries run after the first connection is disposed, each on its own
            // connection, so they are not read together with the structure row in one transaction.
            var parts = structuresPartsRepository.Get(id);
            structure.Parts = new List<StructurePart>(parts);
            
            var works = structureWorkRepository.Get(id);
            structure.Works = new List<StructureWork>(works);

            return structure;
        }

        public void Insert(Structure structure)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                // The connection is opened explicitly because BeginTransaction needs an open
                // connection. Every Execute below passes txn so it runs inside that transaction.
                conn.Open();
                using (IDbTransaction txn = conn.BeginTransaction())
                {
                    try
                    {
                        var sqlStructure = @"INSERT INTO Structures (Id, ObjectType, BlockName, DescriptionUserValue, DrawingUserValue, ProjectUserValue, OverrideDescription, OverrideDrawing, OverrideProject, SchemeSymbol, HeadingUserValue) VALUES (@Id, @ObjectType, @BlockName, @DescriptionUserValue, @DrawingUserValue, @ProjectUserValue, @OverrideDescription, @OverrideDrawing, @OverrideProject, @SchemeSymbol, @HeadingUserValue)";
                        // Dapper binds each @ name to the same-named property of structure.
                        conn.Execute(sqlStructure, structure, txn);

                        var sqlParts = @"INSERT INTO StructuresParts (StructureId, PartId, Formula, Quantity, UseInTheBOM, Comment) VALUES (@StructureId, @PartId, @Formula, @Quantity, @UseInTheBOM, @Comment)";

                        foreach (var part in structure.Parts)
                        {
                            // StructureId is taken from structure.Id rather than from the part, so
                            // every inserted part row points at the structure being inserted.
                            var param = new { StructureId = structure.Id, part.PartId, part.Formula, part.Quantity, part.UseInTheBOM, part.Comment };
                            conn.Execute(sqlParts, param, txn);
                        }

                        var sqlWorks = @"INSERT INTO StructuresWorks (StructureId, Id, Formula, Quantity, IsOn) VALUES (@StructureId, @Id, @Formula, @Quantity, @IsOn)";

                        foreach (var work in structure.Works)
                        {
                            // Like the parts, each work row takes StructureId from structure.Id,
                            // and work.Id is stored in the row's Id column.
                            var param = new { StructureId = structure.Id, work.Id, work.Formula, work.Quantity, work.IsOn };
                            conn.Execute(sqlWorks, param, txn);
                        }

                        txn.Commit();
                    }
                    catch
                    {
                        // The rollback comes first, then the rethrow, so the caller sees the
                        // original exception and no rows from this call are kept.
                        txn.Rollback();
                        throw;
                    }
                }
            }
        }

        public void Delete(string id)
        {
            using (IDbConnection conn = userDbProvider.NewConnection())
            {
                conn.Open();
                using (IDbTransaction txn = conn.BeginTransaction())
                {
                    try
                    {
                        // Child rows are deleted before the Structures row, all in one
                        // transaction. An unknown id deletes nothing and does not throw.
                        var sql1 = "DELETE from StructuresParts WHERE StructureId = @Id";
                        var sql2 = "DELETE from StructuresWorks WHERE StructureId = @Id";
                        var sql3 = "DELETE from Structures WHERE Id = @Id";

                        var param = new { Id = id };
                        conn.Execute(sql1, param, txn);
                        conn.Execute(sql2, param, txn);
                        conn.Execute(sql3, param, txn);
                        txn.Commit();
                    }
                    catch
                    {
                        txn.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}
