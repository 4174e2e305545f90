/*
 * Moves conductor data between a database table, a CAD-side model and a domain model, and builds
 * the list for a conductor selection dialog. The string overload of GetConductor reads one row by
 * id into a ConductorCadModel and takes AdditionalPercent from the preferences. The model overload
 * turns a ConductorCadModel into a Conductor, resolving its object type and converting each part
 * through the part repository. The dialog listing and the type lookup read the same conductors
 * table directly. All collaborators are passed to the constructor and held read-only.
 */
namespace QuaraVel.Infrastructure.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;

    using QuaraVel.Core.Entities;
    using QuaraVel.Infrastructure.DAL;

    using SR = Resources.Res_Strings;

    public class ConductorRepository {
        private readonly QuaraVelDbContext dbContext;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly PartRepository partRepository;
        private readonly ITypesOfObjectsRepository typesOfObjectsRepository;
        /// <summary>
        /// Used only to warn, while building a Conductor, when a CAD model carries an unknown
        /// object type.
        /// </summary>
        private readonly ICommandLine cadCommandLine;

        public ConductorRepository(QuaraVelDbContext dbContext, IPreferencesRepository preferencesRepository, PartRepository partRepository, ITypesOfObjectsRepository typesOfObjectsRepository, ICommandLine cadCommandLine) {
            this.dbContext = dbContext;
            this.preferencesRepository = preferencesRepository;
            this.partRepository = partRepository;
            this.typesOfObjectsRepository = typesOfObjectsRepository;
            this.cadCommandLine = cadCommandLine;
        }

        public ConductorCadModel GetConductor(string id) {
            // A blank or whitespace id is rejected with ArgumentNullException as well as a null
            // one.
            if (string.IsNullOrWhiteSpace(id)) {
                throw new ArgumentNullException("id");
            }

            // Takes the first row whose id_element equals id exactly, so any later duplicate rows
            // are ignored.
            var banchesTableR = dbContext.Context.conductors.FirstOrDefault(n => n.id_element==id);
            if (banchesTableR==null) {
                // A missing row throws instead of returning null. TryGetConductorType is the
                // variant that returns null.
                throw new KeyNotFoundException(SR.err_UnknownDwgobject);
            }

            // Sets only name, type, multiplier and the global AdditionalPercent. Handle, lengths,
            // Start/End and parts are not set here.
            var result = new ConductorCadModel
            {
                Name = banchesTableR.id_element,
                ObjectType = banchesTableR.id_type,
                AdditionalPercent = preferencesRepository.GetPreferences().AdditionalPercent,
                Multiplier = banchesTableR.multiplier,
            };

            return result;
        }
        
        /// <summary>
        /// Copies the scalar fields one to one. ObjectType is replaced by a type object from the
        /// repository instead of the raw value on the model.
        /// </summary>
        public Conductor GetConductor(ConductorCadModel condCad) {

            if (condCad==null) {
                throw new ArgumentNullException("condCad");
            }          

            //Conductor   
            var result = new Conductor
            {
                Name = condCad.Name,
                Handle = condCad.Handle,
                Number = condCad.Number,
                Length_dwg = condCad.Length_dwg,
                Length_redef = condCad.Length_redef,
                UseRedefLength = condCad.UseRedefLength,
                AdditionalPercent = condCad.AdditionalPercent,
                Multiplier = condCad.Multiplier,
                AdditionalLength1 = condCad.AdditionalLength1,
                AdditionalLength2 = condCad.AdditionalLength2,
                Start = condCad.Start,
                End = condCad.End
            };

            //ObjectType
            var ot = typesOfObjectsRepository.Get(condCad.ObjectType);
            // Conversion still goes on for an unknown type. The warning names the conductor and
            // the substitute type's ID and localized name.
            if ( ot.IsUnknownObjectType ) {
                cadCommandLine.WriteMessage(string.Format("Объекту '{0}' присвоен неизвестный тип. Заменено на '{1} - {2}'", result.Name, ot.ID, ot.LocalizedName));
            }

            // Looks the type up again by the ID the first lookup returned, so an unknown type ends
            // up as the substitute type.
            result.ObjectType = typesOfObjectsRepository.Get(ot.ID);

            //Parts
            foreach (PartCadModel item in condCad.Parts) {
                // Each part goes through partRepository in source order. A null Parts collection
                // would throw NullReferenceException in the foreach.
                var part = partRepository.GetPart(item);
                result.Parts.Add(part);
            }
            // Same conversion for Parts_1m, kept in its own list apart from Parts.
            foreach (var item in condCad.Parts_1m) {
                var part = partRepository.GetPart(item);
                result.Parts_1m.Add(part);
            }

            return result;
        }


        /// <summary>
        /// Builds a new collection on every call, filled in table order.
        /// </summary>
        public ObservableCollection<ConductorWindowViewModel> GetConductorsForDialog(bool isBranch) {

            var conductors = new ObservableCollection<ConductorWindowViewModel>();

            // The branch case adds one condition to the shared filter: id_type must be "OHLwire".
            // Otherwise rows of any type qualify.
            if (isBranch){

                // AsEnumerable filters in memory, row by row through Field<T>. A row qualifies
                // only if all nine numeric columns are non-null.
                var bchs= dbContext.Context.conductors.AsEnumerable().Where(el => el.Field<double?>("diameter").HasValue
                                                                        && el.Field<double?>("Tmax").HasValue                                        
                                                                        && el.Field<double?>("cross_section").HasValue
                                                                        && el.Field<double?>("elastic_module").HasValue
                                                                        && el.Field<double?>("alpha").HasValue
                                                                        && el.Field<double?>("Tmax_annual").HasValue
                                                                        && el.Field<double?>("clearance_pop").HasValue
                                                                        && el.Field<double?>("clearance_unpop").HasValue
                                                                        && el.Field<double?>("MBL").HasValue
                                                                        && el.Field<string>("id_type") == "OHLwire");

                // Reading these columns as non-nullable double relies on the filter above having
                // excluded nulls. cross_section, elastic_module, alpha and the clearances are
                // required but not passed on.
                var bchList = bchs.Select(el => new ConductorWindowViewModel(
                                                    el.Field<string>("id_element"), 
                                                    el.Field<double>("MBL"), 
                                                    el.Field<double>("Tmax"), 
                                                    el.Field<double>("Tmax_annual"), 
                                                    el.Field<double>("diameter"),
                                                    el.Field<string>("id_type")));

                // Select is deferred, so the rows are filtered and the view models created while
                // this loop runs.
                foreach (var item in bchList) {
                    conductors.Add(item);
                }
            }
            else {                
                // The same nine-column check without the type condition, so every branch candidate
                // also appears in this list.
                var spans = dbContext.Context.conductors.AsEnumerable().Where(el => el.Field<double?>("diameter").HasValue
                                                                                  && el.Field<double?>("Tmax").HasValue
                                                                                  && el.Field<double?>("cross_section").HasValue
                                                                                  && el.Field<double?>("elastic_module").HasValue
                                                                                  && el.Field<double?>("alpha").HasValue
                                                                                  && el.Field<double?>("Tmax_annual").HasValue
                                                                                  && el.Field<double?>("clearance_pop").HasValue
                                                                                  && el.Field<double?>("clearance_unpop").HasValue
                                                                                  && el.Field<double?>("MBL").HasValue);
                var spanList = spans.Select(el => new ConductorWindowViewModel(
                                                   el.Field<string>("id_element"),
                                                   el.Field<double>("MBL"),
                                                   el.Field<double>("Tmax"),
                                                   el.Field<double>("Tmax_annual"),
                                                   el.Field<double>("diameter"),
                                                   el.Field<string>("id_type")));
                foreach (var item in spanList) {
                    conductors.Add(item);
                }
            }
            return conductors;
        }

        public TypeOfObject TryGetConductorType(string id) {
            var banchesTableR = dbContext.Context.conductors.FirstOrDefault(n => n.id_element == id);
            // No argument check, unlike GetConductor(string). An unmatched id gives null rather
            // than an exception.
            return banchesTableR!=null ?  typesOfObjectsRepository.Get(banchesTableR.id_type) : null;
        }
    }
}
