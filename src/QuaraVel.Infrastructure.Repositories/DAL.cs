/*
 * Reads reference tables held in dbContext.Context (groups, elements, conductors, price lists,
 * units, suppliers, poles, locations) and turns their rows into view objects and calculation
 * entities. Where a value may be localized, the column is chosen through
 * localizedDataRowRepository from the current preferences, so the same query reads different
 * columns as culture or location change. GetItems builds a palette tree by recursion over groups,
 * and CreateBranch and CreateConductor look up a conductor row and the elements row with the same
 * key. GetAvailablePoles, GetAvailableDepths and CreateIntermediatePole are meant to be used in
 * that order: pick a pole id, then one of its depths, then fetch the row by both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using QuaraVel.Infrastructure.DAL;
using QuaraVel.Resources;

namespace QuaraVel.Infrastructure.Repositories
{
    public class DAL
    {
        private readonly IPreferencesRepository preferencesRepository;
        private readonly ICommandLine cadCommandLine;
        private readonly ILocalizedDataRowRepository localizedDataRowRepository;
        private readonly QuaraVelDbContext dbContext;
        public DAL(IPreferencesRepository preferencesRepository, ICommandLine cadCommandLine, ILocalizedDataRowRepository localizedDataRowRepository, QuaraVelDbContext dbContext)
        {
            this.preferencesRepository = preferencesRepository;
            this.cadCommandLine = cadCommandLine;
            this.localizedDataRowRepository = localizedDataRowRepository;
            this.dbContext = dbContext;
        }

        public bool IsServiceLine(string objectTypeId)
        {
            // Exact match, so a null id simply returns false here, unlike the StartsWith checks
            // below, which throw on null.
            return objectTypeId == "bransch";
        }

        public bool IsGrounding(string objectTypeId)
        {
            // Prefix match: any id beginning with "ground" counts, whatever follows.
            return objectTypeId.StartsWith("ground");
        }

        public bool IsStreetlight(string objectTypeId)
        {
            return objectTypeId == "streetlight";
        }

        public bool IsSwitchingDevice(string objectTypeId)
        {
            return objectTypeId.StartsWith("switchingDevice");
        }

        public bool IsOvervoltageProtection(string objectTypeId)
        {
            return objectTypeId.StartsWith("overvoltageProtection");
        }

        /// <summary>
        /// Builds one level of the palette: visible child groups first as Folders, each filled by a
        /// recursive call with its own id, then the group's visible elements as leaves. Recursion
        /// stops at groups with no visible children.
        /// </summary>
        public ObservableCollection<Item> GetItems(int groupId)
        {
            var collection = new ObservableCollection<Item>();
            //Определение какой столбец использовать: общий или локализованный
            var isGroupVisible = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dbContext.Context.groups_of_elements, LocalizationType.Groups);
            // The sort uses this resolved column for the whole table, while the shown folder name
            // comes from GetLocalizedValueString, which falls back per row when the localized cell
            // is empty.
            var groupName = localizedDataRowRepository.TryGetLocalizedColumnName("group_name", dbContext.Context.groups_of_elements, LocalizationType.Groups);

            // Comparing the nullable flag to true makes a null visibility count as hidden.
            foreach (var n in (from g in dbContext.Context.groups_of_elements.AsEnumerable()
                               where g.Field<int>("id_parent_group") == groupId && g.Field<bool?>(isGroupVisible) == true
                               select g).OrderBy(g => g.Field<string>(groupName), new NaturalComparator()))
            {
                var id = n.Field<int>("id_group");
                var folder = new Folder
                {
                    Id = id,
                    Name = localizedDataRowRepository.GetLocalizedValueString(n, "group_name"),
                    Items = GetItems(id)
                };
                collection.Add(folder);
            }
            
            //Определение какой столбец использовать: общий или локализованный
            var isVisibleColumnName = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dbContext.Context.elements, LocalizationType.Groups);

            // Elements are ordered by id with NaturalComparator, not by any display name, and
            // visibility is read as a non-nullable bool.
            foreach (var el in (from e in dbContext.Context.elements.AsEnumerable()
                                where e.Field<int>("id_group") == groupId && e.Field<bool>(isVisibleColumnName)
                                select e).OrderBy(e => e.Field<string>("id_element"), new NaturalComparator()))
            {
                var elementId = el.Field<string>("id_element");
                //Добавлять изделие на палитру только если есть проводник
                if (!dbContext.Context.conductors.Rows.Contains(elementId))
                {
                    cadCommandLine.WriteMessage(
                        $"Изделие '{elementId}' не добавлено на палитру с проводами и кабелями");
                    continue;
                }
                var leaf = new ConductorLeaf
                {
                    Name = elementId
                };
                collection.Add(leaf);
            }
            return collection;
        }

        /// <summary>
        /// Maps heading id to heading text from one column chosen for the whole table; there is no
        /// per-row fallback, so an empty localized cell yields null or empty text, and a repeated
        /// id makes Add throw.
        /// </summary>
        public Dictionary<int, string> GetHeadings()
        {
            var result = new Dictionary<int, string>();
            var res = localizedDataRowRepository.TryGetLocalizedColumnName("heading", dbContext.Context.specification_headings, LocalizationType.Terms);
            foreach (var row in dbContext.Context.specification_headings.Rows)
            {
                //Использовать локализованные значения
                result.Add(((DataRow)row).Field<int>("id_heading"),((DataRow) row).Field<string>(res));
            }
            return result;
        }

        /// <summary>
        /// Keys are always the base "unit" value; when no localized column exists, res is "unit"
        /// and each key maps to itself.
        /// </summary>
        public Dictionary<string, string> GetUnits()
        {
            var units = new Dictionary<string, string>();
            var res = localizedDataRowRepository.TryGetLocalizedColumnName("unit", dbContext.Context.units, LocalizationType.Terms);

            foreach (var el in dbContext.Context.units.Rows)
            {
                units.Add(((DataRow) el).Field<string>("unit"), ((DataRow) el).Field<string>(res));
            }
            return units;
        }

        /// <summary>
        /// If the suppliers table has a column named exactly after the current location (no
        /// prefix), each row contributes that column's value, or its supplier_id when that cell is
        /// null; otherwise every row contributes supplier_id. Row order and duplicates are kept.
        /// </summary>
        public List<string> GetSuppliers()
        {
            var table = dbContext.Context.suppliers;
            var currentLocation = preferencesRepository.GetPreferences().Location;
            var suppliersId = new List<string>();
            if (!table.Columns.Contains(currentLocation))
            {
                foreach (var supplier in table.Rows)
                {
                    suppliersId.Add(((DataRow)supplier).Field<string>("supplier_id"));
                }
                return suppliersId;
            }
            foreach (var supplier in table.Rows)
            {
                if (((DataRow)supplier).Field<string>(currentLocation) == null)
                {
                    suppliersId.Add(((DataRow)supplier).Field<string>("supplier_id"));
                    continue;
                }
                suppliersId.Add(((DataRow)supplier).Field<string>(currentLocation));
            }
            return suppliersId;
        }

        public IntermediatePole CreateIntermediatePole(string selectedPole, double selectedDepth)
        {
            // Find with a two-part key relies on the table's primary key being pole id then depth,
            // in that order; the depth must match exactly as a double, so it should come from
            // GetAvailableDepths.
            var key = new object[] { selectedPole, selectedDepth };
            var s = dbContext.Context.intemediate_poles.Rows.Find(key);
            if (s == null)
            {
                return null;
            }
            return new IntermediatePole(s.Field<string>("id"), s.Field<double>("moment"), s.Field<double>("length"),
                s.Field<double>("depth"), s.Field<double>("area"), s.Field<double>("aboveground_weight"), s.Field<double>("flexure"),
                s.Field<double>("beta"), s.Field<double>("aerodynamic_coeff"));
        }

        public ObservableCollection<string> GetAvailablePoles()
        {
            var intermediatePoles = new ObservableCollection<string>();
            // The where clause reads the collection while it is being filled, since the query is
            // evaluated row by row, so each id is added only once in table order: rows A/2.0,
            // A/2.5, B/2.0 give A, B.
            foreach (var p in from n in dbContext.Context.intemediate_poles.AsEnumerable()
                              where !intermediatePoles.Contains(n.Field<string>("id"))
                              select n)
            {
                intermediatePoles.Add(p.Field<string>("id"));
            }
            return intermediatePoles;
        }

        /// <summary>
        /// The query is deferred, so it is re-run against the table on each enumeration.
        /// </summary>
        public IEnumerable<double> GetAvailableDepths(string selectedPole)
        {
            return from el in dbContext.Context.intemediate_poles.AsEnumerable()
                   where el.Field<string>("id") == selectedPole
                   select el.Field<double>("depth");
        }

        /// <summary>
        /// Locations come ordered by myorder, and ui_visibility decides whether the user may pick
        /// that region.
        /// </summary>
        public ObservableCollection<LocationDTO> GetLocationsCollection()
        {
            var locations = dbContext.Context.locations.OrderBy(n => n.myorder);
            var collection = new ObservableCollection<LocationDTO>();
            foreach (var el in locations)
            {
                var newEl = new LocationDTO
                {
                    Id = el.id,
                    Name = el.name,
                    CultureTwoLetterISOName = el.language,
                    AllowUserToSelectRegion = el.ui_visibility
                };
                collection.Add(newEl);
            }
            return collection;
        }

        /// <summary>
        /// Joins the part's parts_pricelists rows with their price lists, keeps visible lists, and
        /// returns the price from the highest-rated one, or null if none remain: visible lists
        /// rated 5 and 3 give the rating-5 list's price. In the result selector p is the
        /// parts_pricelists row and pl the price list.
        /// </summary>
        public Price GetPriceOfElement(string id)
        {
            //Определение какой столбец использовать: общий или локализованный
            var isVisibleColumnName = localizedDataRowRepository.TryGetLocalizedColumnName("is_visible", dbContext.Context.pricelists, LocalizationType.Terms);
            // Visibility is resolved by culture (Terms) and rating by location (Groups), so the
            // two may come from differently suffixed columns.
            var raitingColumnName = localizedDataRowRepository.TryGetLocalizedColumnName("raiting", dbContext.Context.pricelists, LocalizationType.Groups);
            return dbContext.Context.parts_pricelists.Where(e => e.id_part.Equals(id)).Join(dbContext.Context.pricelists, pl => pl.id_pricelist, p => p.id_pricelist,
                (p, pl) =>
                    new
                    {
                        Name = pl.name,
                        CurrencyFormat = pl.currency_format,
                        Date = pl.date,
                        Price = p.price,
                        IsVisible = (bool)((DataRow)pl)[isVisibleColumnName],
                        Raiting = ((DataRow)pl)[raitingColumnName]
                    }).Where(e => e.IsVisible).OrderByDescending(e => e.Raiting).Select(
                        e => new Price
                        {
                            PriceListName = e.Name,
                            Value = e.Price,
                            CurrencyFormat = e.CurrencyFormat,
                            PriceListDate = e.Date
                        }).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the conductor is unknown or has no Tmax; weight is taken from the
        /// elements row with the same key.
        /// </summary>
        public Branch CreateBranch(string name, double Tн, double z, double span)
        {
            var el = dbContext.Context.conductors.Rows.Find(name);
            if (el == null || el.Field<double?>("Tmax") == null)
            {
                return null;
            }
            var weight = dbContext.Context.elements.Rows.Find(name).Field<double>("weight");
            // The vibration-limited value is used when present; the plain Tmax_annual is still
            // passed separately as well.
            var Tmax_annual = el.Field<double?>("Tmax_annual_vib") == null ? el.Field<double>("Tmax_annual") : el.Field<double>("Tmax_annual_vib");

            return new Branch(el.Field<string>("id_element"), el.Field<double>("diameter"), weight, el.Field<double>("cross_section"),
                el.Field<double>("elastic_module"), el.Field<double>("alpha"), el.Field<double>("Tmax"), el.Field<double>("Tmax_annual"), Tmax_annual, Tн, z, span);
        }

        public Conductor CreateConductor(string name, double Tн, double x, double z, double z2, LineEnvironment env, bool preventVibrations)
        {
            var el = dbContext.Context.conductors.Rows.Find(name);
            if (el == null || el.Field<double?>("Tmax") == null)
            {
                return null;
            }
            double voltage;
            var weight = dbContext.Context.elements.Rows.Find(name).Field<double>("weight");
            var idType = el.Field<string>("id_type");
            // Voltage in volts follows id_type: the 10 kV wire or cable types give 10000, the 35
            // kV ones 35000, and any other type, null included, gives 400.
            if (idType == "OHLwire10" || idType == "ucabel10")
            {
                voltage = 10000;
            }
            else if (idType == "OHLwire35" || idType == "ucabel35")
            {
                voltage = 35000;
            }
            else
            {
                voltage = 400;
            }
            // Terrain A uses Tmax_annual_vib and terrain B uses Tmax_annual_vibB, each only when
            // that cell is not null; every other case falls back to Tmax_annual. So terrain B with
            // only Tmax_annual_vib set still gets Tmax_annual.
            var Tmax_annual = env.TypeOfTerritoryByWind == TypeOfTerrainByWind.A && el.Field<double?>("Tmax_annual_vib") != null
                ? el.Field<double>("Tmax_annual_vib")
                : env.TypeOfTerritoryByWind == TypeOfTerrainByWind.B && el.Field<double?>("Tmax_annual_vibB") != null
                    ? el.Field<double>("Tmax_annual_vibB")
                    : el.Field<double>("Tmax_annual");

            // Both clearances are read with location-based lookup, falling back to the base column
            // when the localized cell is null.
            return new Conductor(el.Field<string>("id_element"), el.Field<double>("diameter"), weight,
                el.Field<double>("cross_section"), el.Field<double>("elastic_module"), el.Field<double>("alpha"), el.Field<double>("Tmax"), el.Field<double>("Tmax_annual"), Tmax_annual, 
                Tн, z, z2, voltage, localizedDataRowRepository.GetLocalizedValueDouble(el, "clearance_pop", LocalizationType.Groups),
                localizedDataRowRepository.GetLocalizedValueDouble(el, "clearance_unpop", LocalizationType.Groups), x, preventVibrations);

        }
    }
}
