/*
 * Builds conductor objects from main-database conductor rows, combined with part weight from
 * PartFactory and the additional percent from preferences. GetConductor and GetConductorsForDialog
 * produce CAD and dialog models. CreateBranch and CreateConductor build Mech entities, picking an
 * annual Tmax value and, for conductors, a load from the row's type id and the line's wind
 * terrain. Lookups that find no row return null, except GetConductor, which throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Core.Entities.Models.UserDB;
using QuaraVel.Core.Entities.Mech;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class ConductorFactory
    {
        private readonly ConductorRepository mainConductorRepository;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly PartFactory partFactory;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly ICommandLine cadCommandLine;

        public ConductorFactory(ConductorRepository mainConductorRepository, IPreferencesRepository preferencesRepository,
            PartFactory partFactory, IObjectTypeRepository objectTypeRepository, ICommandLine cadCommandLine)
        {
            this.mainConductorRepository = mainConductorRepository;
            this.preferencesRepository = preferencesRepository;
            this.partFactory = partFactory;
            this.objectTypeRepository = objectTypeRepository;
            this.cadCommandLine = cadCommandLine;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or blank id and KeyNotFoundException when the
        /// repository returns no row; passes false as the second Get argument, where
        /// CreateConductor passes true.
        /// </summary>
        public ConductorCadModel GetConductor(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentNullException(nameof(id));
            var mainDbPart = mainConductorRepository.Get(id, false);
            if (mainDbPart == null)
            {
                throw new KeyNotFoundException(Resources.Res_Strings.err_UnknownDwgobject);
            }

            // Preferences are read on every call, so a changed AdditionalPercent applies to the
            // next conductor built.
            var part = new ConductorCadModel()
            {
                Name = mainDbPart.PartId,
                ObjectType = mainDbPart.TypeId,
                AdditionalPercent = preferencesRepository.GetPreferences().AdditionalPercent,
                Multiplier = mainDbPart.Multiplier
            };
            return part;
        }

        public ObservableCollection<ConductorWindowViewModel> GetConductorsForDialog(bool serviceLinesOnly)
        {
            var wires = mainConductorRepository.GetAll(serviceLinesOnly);
            var modelList = new ObservableCollection<ConductorWindowViewModel>();
            foreach (var wire in wires)
            {
                // Each nullable column is read with .Value, so one row lacking MBL, Tmax,
                // TmaxAnnual or Diameter makes the whole call throw InvalidOperationException.
                modelList.Add(new ConductorWindowViewModel(wire.PartId, wire.MBL.Value, wire.Tmax.Value, wire.TmaxAnnual.Value, wire.Diameter.Value, wire.TypeId));
            }
            return modelList;
        }

        public TypeOfObject TryGetConductorType(string id)
        {
            // Returns null when the id has no conductor row; otherwise the result is whatever the
            // object type repository gives for the row's TypeId.
            var mainDbPart = mainConductorRepository.Get(id, false);
            if (mainDbPart != null)
            {
                return objectTypeRepository.Get(mainDbPart.TypeId);
            }
            return null;
        }

        public QuaraVel.Core.Entities.Mech.Branch CreateBranch(string name, double Tн, double z, double span)
        {
            // Only service lines are looked up here, through GetServiceLine, so an ordinary
            // conductor name gives null.
            var mainDbPart = mainConductorRepository.GetServiceLine(name);
            if (mainDbPart == null)
                return null;
            // Only Weight is used from the part; an id found in neither database yields the
            // placeholder part with Weight 0, which this method does not reject.
            var part = partFactory.GetPart(name, 0, false, null);

            // Prefers TmaxAnnualVibB; for example VibB = 12 and TmaxAnnual = 10 gives 12, while
            // VibB null gives 10.
            var tmaxAnnual = mainDbPart.TmaxAnnualVibB ?? mainDbPart.TmaxAnnual.GetValueOrDefault();

            return new QuaraVel.Core.Entities.Mech.Branch(
                partId: mainDbPart.PartId,
                diameter: mainDbPart.Diameter.Value,
                weight: part.Weight,
                crossSection: mainDbPart.CrossSection.Value,
                elasticModule: mainDbPart.ElasticModule.Value,
                alpha: mainDbPart.Alpha.Value,
                tmax: mainDbPart.Tmax.Value,
                tmaxAnnual: mainDbPart.TmaxAnnual.Value,
                tmaxAnnualVibB: tmaxAnnual,
                Tн: Tн,
                z: z,
                span: span);
        }

        public Core.Entities.Mech.Conductor CreateConductor(string name, double Tн, double x, double z, double z2, LineEnvironment env, bool preventVibrations)
        {
            var mainDbPart = mainConductorRepository.Get(name, true);
            if (mainDbPart == null)
                return null;
            var part = partFactory.GetPart(name, 0, false, null);
            // A part missing from both databases comes back as a placeholder with Weight 0, so it
            // fails here rather than producing a weightless conductor.
            if (part.Weight <= 0) throw new Exception($"Масса '{name}' должна быть больше нуля.");

            //!!!: Если провод НЕ самонесущий, load = 400 Па!
            double load;
            var type = mainDbPart.TypeId;
            // Ordinal, case-sensitive match on TypeId: "ucabel35" gives 35000, while any other id,
            // including differently cased ones, gives 400.
            if (type == "OHLwire10" || type == "ucabel10") { load = 10000; }
            else if (type == "OHLwire35" || type == "ucabel35") { load = 35000; }
            else { load = 400; }

            double tmaxAnnualVibApplied;
            // Terrain A uses TmaxAnnualVibA and terrain B uses TmaxAnnualVibB, each only when
            // present; otherwise TmaxAnnual is used, or 0 if that is null too. For example,
            // terrain B with VibB null falls back to TmaxAnnual and never takes VibA.
            if (env.TypeOfTerritoryByWind == TypeOfTerrainByWind.A
                && mainDbPart.TmaxAnnualVibA.HasValue)
            {
                tmaxAnnualVibApplied = mainDbPart.TmaxAnnualVibA.GetValueOrDefault();
            }
            else if (env.TypeOfTerritoryByWind == TypeOfTerrainByWind.B
                     && mainDbPart.TmaxAnnualVibB.HasValue)
            {
                tmaxAnnualVibApplied = mainDbPart.TmaxAnnualVibB.GetValueOrDefault();
            }
            else
            {
                tmaxAnnualVibApplied = mainDbPart.TmaxAnnual.GetValueOrDefault();
            }

            // Diameter, CrossSection, ElasticModule, Alpha, Tmax, TmaxAnnual and both clearances
            // are read with .Value, so a row lacking any of them throws here.
            return new QuaraVel.Core.Entities.Mech.Conductor(
                    partId: mainDbPart.PartId,
                    diameter: mainDbPart.Diameter.Value,
                    weight: part.Weight,
                    crossSection: mainDbPart.CrossSection.Value,
                    elasticModule: mainDbPart.ElasticModule.Value,
                    alpha: mainDbPart.Alpha.Value,
                    tmax: mainDbPart.Tmax.Value,
                    tmaxAnnual: mainDbPart.TmaxAnnual.Value,
                    tmaxAnnualVibApplied: tmaxAnnualVibApplied,
                    Tн: Tн,
                    z: z,
                    z2: z2,
                    load: load,
                    clearancePop: mainDbPart.ClearancePop.Value,
                    clearanceUnpop: mainDbPart.ClearanceUnpop.Value,
                    x: x,
                    preventVibrations: preventVibrations);
        }
    }
}
