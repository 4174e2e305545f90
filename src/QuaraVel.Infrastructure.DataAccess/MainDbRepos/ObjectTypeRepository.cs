/*
 * Resolves object types from the ObjectTypes table into TypeOfObject values that carry a localized
 * name plus the name and order of their heading. Get looks a type up through
 * GetObjectTypeFromMainDB, falls back to generic types when the id is absent, and then adds the
 * heading from the heading repository. GetAll and IsPole both go through Get, so each id they
 * handle costs its own set of queries. The localized name column is resolved on the first query
 * and kept in nameCol for the life of the instance.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class ObjectTypeRepository : IObjectTypeRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;
        private readonly HeadingRepository headingRepository;
        private string nameCol;

        public ObjectTypeRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper, HeadingRepository headingRepository)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
            this.headingRepository = headingRepository;
        }

        public TypeOfObject Get(string id)
        {
            var isUnknownObjectType = false;
            var objectType = GetObjectTypeFromMainDB(id);

            // An id missing from the table is not an error. The result is built from the "other10"
            // row, or from "other" if that row is missing too, and IsUnknownObjectType is set to
            // true. Its ID is then the fallback row's id, not the requested one.
            if (objectType is null)
            {
                isUnknownObjectType = true;
                objectType = GetObjectTypeFromMainDB("other10");

                if (objectType is null)
                {
                    objectType = GetObjectTypeFromMainDB("other");
                }
            }

            if (objectType is null)
            {
                // Reached only when the requested id and both fallback ids are all absent from
                // ObjectTypes.
                throw new Exception();
            }

            var heading = headingRepository.GetHeading(objectType.HeadingId);
            return new TypeOfObject
            {
                ID = objectType.Id,
                LocalizedName = objectType.Name,
                IsUnknownObjectType = isUnknownObjectType,
                TargetHeaderName = heading.Name,
                TargetHeaderOrder = heading.Order,
                IsPole = objectType.IsPole
            };
        }

        public ObjectType GetObjectTypeFromMainDB(string id)
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                // COALESCE keeps the plain Name for rows whose localized cell is null. When
                // nameCol resolves to Name itself, the expression reduces to Name. Returns null
                // when no row has the id.
                var q = "SELECT Id as Id, COALESCE(" + nameCol + ", Name) as Name, HeadingId as HeadingId, `Order` as `Order`, IsPole as IsPole FROM ObjectTypes WHERE Id = @Id";
                return conn.QueryFirstOrDefault<ObjectType>(q, new { Id = id });
            }
        }

        private void GetColumnNames(System.Data.IDbConnection conn)
        {
            if (nameCol is null)
            {
                nameCol = tableInfoHelper.GetLocalizedColumnName(conn, "ObjectTypes", "Name");
            }
        }

        public IEnumerable<TypeOfObject> GetAll()
        {
            var ids = GetAllTypes();
            var result = new List<TypeOfObject>();
            foreach (var id in ids)
            {
                result.Add(Get(id));
            }

            // Sorting happens after all lookups and uses the localized name, so types come back
            // alphabetically by display name rather than in table order.
            return result.OrderBy(n => n.LocalizedName);
        }

        public bool IsPole(string id)
        {
            // Loads the full type, including its heading, only to read one flag. For an unknown id
            // this reports the fallback type's IsPole.
            return Get(id).IsPole;
        }

        public List<string> GetAllTypes()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT Id FROM ObjectTypes";
                return conn.Query<string>(q).ToList();
            }
        }

        public List<string> GetAllPoles()
        {
            using (var conn = mainDbProvider.NewConnection())
            {
                var q = "SELECT Id FROM ObjectTypes WHERE IsPole=true";
                return conn.Query<string>(q).ToList();
            }
        }
    }
}
