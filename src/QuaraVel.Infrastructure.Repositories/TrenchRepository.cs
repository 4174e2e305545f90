/*
 * Maps trench data between the dataset tables held by the database context and two trench models.
 * A TrenchCadModel is built from a stored trench id, and a Trench is built from a TrenchCadModel
 * with its parts resolved through PartRepository. The trenches table gives tilt angle and type
 * name, types_of_trenches gives width and depth keyed by type name, and trenches_elements gives
 * the per-meter parts. Object types are resolved through the types-of-objects repository, and any
 * replacement is reported on the CAD command line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Infrastructure.DAL.lepDataSetTableAdapters;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.Repositories
{
    public class TrenchRepository
    {
        private readonly QuaraVelDbContext _dbContext;
        private readonly PartRepository _partRepository;
        private readonly ITypesOfObjectsRepository _typesOfObjectsRepository;
        private readonly ICommandLine _cadCommandLine;

        public TrenchRepository(QuaraVelDbContext dbContext, PartRepository partRepository, ITypesOfObjectsRepository typesOfObjectsRepository, ICommandLine cadCommandLine)
        {
            _dbContext = dbContext;
            _partRepository = partRepository;
            _typesOfObjectsRepository = typesOfObjectsRepository;
            _cadCommandLine = cadCommandLine;
        }

        /// <summary>
        /// Builds the CAD model for a stored trench, always marked standard and named after its
        /// type, so width and depth come from the type row. A null or whitespace id throws
        /// ArgumentNullException, and an unknown id throws KeyNotFoundException.
        /// </summary>
        public TrenchCadModel GetTrench(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException("id");
            }

            var trenchRow = _dbContext.Context.trenches.FirstOrDefault(n => n.id == id);
            if (trenchRow == null)
            {
                throw new KeyNotFoundException(Res_Strings.err_UnknownDwgobject);
            }

            var trench = new TrenchCadModel { TiltAngle = trenchRow.tiltAngle, IsStandard = true };

            var trenchType = trenchRow.trenchType;
            trench.Name = trenchType;

            // First throws InvalidOperationException when the trench's type has no row in
            // types_of_trenches.
            var trench_row = _dbContext.Context.types_of_trenches.First(n => n.id == trenchType);
            trench.Width = trench_row.width;
            trench.Depth = trench_row.depth;

            // Collects every element row linked to this trench; a trench with none gets an empty
            // Parts_1m.
            var parts_one_meter = _dbContext.Context.trenches_elements.AsEnumerable().Where((n) => (n.id_trench == trenchRow.id));
            foreach (var element in parts_one_meter)
            {
                // A null comment becomes an empty string, and each part starts switched on.
                var part = new PartCadModel{Id = element.id_element, Quantity = element.quantity, IsOn = true, Comment = element.comment ?? string.Empty};
                trench.Parts_1m.Add(part);
            }

            return trench;
        }

        /// <summary>
        /// Builds the domain trench from a CAD model; the underlayer part is fetched with quantity
        /// 0 and an empty comment.
        /// </summary>
        public Trench GetTrench(TrenchCadModel trenchCadModel)
        {
            if (trenchCadModel == null)
            {
                throw new ArgumentNullException("trenchCadModel");
            }
            var trench = new Trench(_partRepository.GetPart(trenchCadModel.Underlayer, 0, true,string.Empty))
                             {
                                 Handle = trenchCadModel.Handle,
                                 Name = trenchCadModel.Name,
                                 Number = trenchCadModel.Number,
                                 HeadingUserValue = trenchCadModel.HeadingUserValue,
                                 Length_dwg = trenchCadModel.Length_dwg,
                                 Length_redef = trenchCadModel.Length_redef,
                                 UseRedefLength = trenchCadModel.UseRedefLength,
                                 TiltAngle = trenchCadModel.TiltAngle,
                             };
            var objectTypeFromTrench = _typesOfObjectsRepository.Get(trenchCadModel.ObjectType);
            if (objectTypeFromTrench.IsUnknownObjectType)
            {
                _cadCommandLine.WriteMessage(String.Format("Объекту '{0}' присвоен неизвестный тип. Заменено на '{1} - {2}'", trench.Name, objectTypeFromTrench.ID, objectTypeFromTrench.LocalizedName));
            }
            // The type is fetched again by the resolved ID, so an unknown type ends up as the
            // replacement named in the message above.
            trench.ObjectType = _typesOfObjectsRepository.Get(objectTypeFromTrench.ID);

            // A name found as a key in types_of_trenches replaces the model's width and depth with
            // the table values and resets the sand layer. Any other name keeps the dimensions and
            // underlayer thickness from the CAD model.
            if (ItIsStandardTrench(trench.Name))
            {
                trench.IsStandard = true;
                trench.Width = GetWidthOfTrench(trench.Name);
                trench.Depth = GetDepthOfTrench(trench.Name);
                trench.SetSandLayerToDefaultValue();
            }
            else 
            {

                trench.IsStandard = false;
                trench.Width = trenchCadModel.Width;
                trench.Depth = trenchCadModel.Depth;
                trench.SandLlayer = trenchCadModel.UnderllayerThickness;
                
            }
            
            // Both part lists are resolved one by one through PartRepository, keeping the model's
            // order.
            foreach (var partCadModel in trenchCadModel.Parts)
            {
                var partFromDataBase = _partRepository.GetPart(partCadModel);
                trench.Parts.Add(partFromDataBase);
            }

            foreach (var partCadModel in trenchCadModel.Parts_1m)
            {
                var partFromDataBase = _partRepository.GetPart(partCadModel);
                trench.Parts_1m.Add(partFromDataBase);
            }
            return trench;
        }

        /// <summary>
        /// DataRowCollection.Contains matches against the table's primary key, so this is a key
        /// lookup on the type name.
        /// </summary>
        public bool ItIsStandardTrench(string trenchName)
        {
            var rows = _dbContext.Context.types_of_trenches.Rows;
            return rows.Contains(trenchName);
        }

        /// <summary>
        /// Find returns null for a name that is not a key, and Field would then throw, so callers
        /// check ItIsStandardTrench first, as GetTrench does.
        /// </summary>
        public double GetWidthOfTrench(string trenchName)
        {
            var rows = _dbContext.Context.types_of_trenches.Rows;
            var typesOfTrenchesRow = rows.Find(trenchName);
            return typesOfTrenchesRow.Field<double>("width");
        }

        /// <summary>
        /// Same key lookup as GetWidthOfTrench, reading the depth column instead.
        /// </summary>
        public double GetDepthOfTrench(string trenchName)
        {
            var rows = _dbContext.Context.types_of_trenches.Rows;
            var typesOfTrenchesRow = rows.Find(trenchName);
            return typesOfTrenchesRow.Field<double>("depth");
        }

        /// <summary>
        /// Returns every type name, ordered by id with NaturalComparator.
        /// </summary>
        public ObservableCollection<string> GetNamesOfStandardTrenches()
        {
            var result = new ObservableCollection<string>();
            foreach (var row in _dbContext.Context.types_of_trenches.AsEnumerable().OrderBy(n => n.Field<string>("id"),new NaturalComparator()))
            {
                result.Add(row.Field<string>("id"));
            }
            return result;
        }

        /// <summary>
        /// Wraps each stored trench id in a TrenchLeaf, ordered the same way as
        /// GetNamesOfStandardTrenches.
        /// </summary>
        public ObservableCollection<Item> GetTrenches()
        {
            var result = new ObservableCollection<Item>();
            foreach (var row in _dbContext.Context.trenches.AsEnumerable().OrderBy(n => n.Field<string>("id"), new NaturalComparator()))
            {
                var item = new TrenchLeaf(){Name = row.Field<string>("id")};
                result.Add(item);
            }
            return result;
        }
    }
}
