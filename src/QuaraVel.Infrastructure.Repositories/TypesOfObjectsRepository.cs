/*
 * Reads object types from the types_of_dwgobjects table and turns them into TypeOfObject records
 * with a localized name, target heading and pole flag. Get is the core. It swaps an unknown id for
 * the other10 type, or for the first table row if other10 is also missing, and marks the result
 * IsUnknownObjectType. GetAll and IsPole build on Get, while the other lookups read the table
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;

namespace QuaraVel.Infrastructure.Repositories
{
    public class TypesOfObjectsRepository : ITypesOfObjectsRepository
    {
        private readonly QuaraVelDbContext dbContext;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;

        public TypesOfObjectsRepository(QuaraVelDbContext dbContext, ILocalizedDataRowRepository localizedDataRowRepository)
        {
            this.dbContext = dbContext;
            this.localizedDataRowRepository = localizedDataRowRepository;
        }

        public TypeOfObject Get(String id)
        {
            var type = new TypeOfObject() { ID = id, IsUnknownObjectType = false };
            
            DataRow typeRow;
            if (this.dbContext.Context.types_of_dwgobjects.Rows.Contains(type.ID))
            {
                typeRow = this.dbContext.Context.types_of_dwgobjects.Rows.Find(type.ID) as DataRow;
            }
            else
            {
                type.IsUnknownObjectType = true;
                // Fallback id for any type missing from the table. IsUnknownObjectType tells
                // callers the substitution happened.
                type.ID = "other10";

                if (this.dbContext.Context.types_of_dwgobjects.Rows.Contains(type.ID))
                {
                    typeRow = this.dbContext.Context.types_of_dwgobjects.Rows.Find(type.ID) as DataRow;
                }
                else
                {
                    // Last resort when other10 is absent: the first row's id replaces type.ID, so
                    // the heading lookup below finds this same row. An empty table makes Rows[0]
                    // throw.
                    typeRow = this.dbContext.Context.types_of_dwgobjects.Rows[0] as DataRow;
                    type.ID = typeRow.Field<String>("id_type");
                }
            }

            if (typeRow == null)
            {
                throw new Exception();
            }

            var defaultRowName = "group_name";
            var locRowName = localizedDataRowRepository.TryGetLocalizedColumnName(defaultRowName, this.dbContext.Context.types_of_dwgobjects, LocalizationType.Base);

            // Uses the base-localized group_name column unless it is null, empty or whitespace,
            // and then falls back to the plain group_name column.
            if (String.IsNullOrEmpty(typeRow.Field<String>(locRowName)) || typeRow.Field<String>(locRowName).Trim() == String.Empty)
            {
                type.LocalizedName = typeRow.Field<String>(defaultRowName);
            }
            else
            {
                type.LocalizedName = typeRow.Field<String>(locRowName) ?? String.Empty;
            }

            // type.ID now holds the id that was actually resolved, so this Find returns the same
            // row as typeRow.
            var targetHeaderRowId = this.dbContext.Context.types_of_dwgobjects.Rows.Find(type.ID).Field<Int32>("id_heading");
            type.TargetHeaderName = localizedDataRowRepository.GetLocalizedValueString(this.dbContext.Context.specification_headings.Rows.Find(targetHeaderRowId) as DataRow, "heading");
            type.TargetHeaderOrder = (this.dbContext.Context.specification_headings.Rows.Find(targetHeaderRowId) as DataRow).Field<Int32>("order");
            type.IsPole = typeRow.Field<Boolean>("is_pole");

            return type;
        }

        public IEnumerable<TypeOfObject> GetAll()
        {
            // Each id goes through the full Get, including heading lookups, and the collection is
            // ordered by localized name.
            return new ObservableCollection<TypeOfObject>(this.dbContext.Context.types_of_dwgobjects.Select(e => this.Get(e.id_type)).OrderBy(e => e.LocalizedName));
        }
        
        public Boolean IsPole(String id)
        {
            return Get(id).IsPole;
        }

        public List<String> GetAllTypes()
        { 
            var types = new List<String>();

            foreach (DataRow type in dbContext.Context.types_of_dwgobjects.Rows)
            {
                types.Add(type.Field<String>("id_type"));
            }

            return types;
        }
        
        public List<String> GetAllPoles()
        {
            return dbContext.Context.types_of_dwgobjects.Where(t => t.is_pole).Select(t => t.id_type).ToList();
        }

        /// <summary>
        /// Returns null for an unknown id, unlike Get, which substitutes a fallback type.
        /// </summary>
        public TypeOfDwgObjectMainDB GetTypeOfDwgObjectMainDB(String idType)
        {
            var typesOfObjects = dbContext.Context.types_of_dwgobjects;
            var typeOfDwgObject = typesOfObjects.FirstOrDefault(n => n.id_type == idType);

            if (typeOfDwgObject == null)
            {
                return null;
            }

            return new TypeOfDwgObjectMainDB()
            {
                ID = typeOfDwgObject.id_type,
                Name = localizedDataRowRepository.GetLocalizedValueString(typeOfDwgObject, "group_name"),
                HeadingId = typeOfDwgObject.id_heading,
                Order = typeOfDwgObject.order,
                IsPole = typeOfDwgObject.is_pole
            };
        }
    }
}
