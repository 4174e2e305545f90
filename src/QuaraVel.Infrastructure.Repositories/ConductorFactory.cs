/*
 * Builds conductor objects from the main conductor database and from CAD-side models.
 * GetConductor(string) turns a database record into a ConductorCadModel, taking the extra
 * percentage from preferences. GetConductor(ConductorCadModel) goes the other way, resolving the
 * object type and every part through PartFactory. CreateBranch and CreateConductor build
 * mechanical-calculation objects, taking weight from the part with the same ID rather than from
 * the conductor record. GetConductorsForDialog lists records for a selection window, and no
 * results are cached, so each call queries the repositories again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using QuaraVel.Resources;
using QuaraVel.Infrastructure.Repositories.MainDbRepos;
using Conductor = QuaraVel.Core.Entities.Conductor;

namespace QuaraVel.Infrastructure.Repositories
{
    public class ConductorFactory
    {
        private readonly ConductorRepository mainConductorRepository;
        private readonly IPreferencesRepository preferencesRepository;
        private readonly PartFactory partFactory;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly ICommandLine cadCommandLine;

        public ConductorFactory(ConductorRepository mainConductorRepository, IPreferencesRepository preferencesRepository, PartFactory partFactory, IObjectTypeRepository objectTypeRepository, ICommandLine cadCommandLine)
        {
            this.mainConductorRepository = mainConductorRepository;
            this.preferencesRepository = preferencesRepository;
            this.partFactory = partFactory;
            this.objectTypeRepository = objectTypeRepository;
            this.cadCommandLine = cadCommandLine;
        }

        public ConductorCadModel GetConductor(string id)
        {
            // Blank or whitespace IDs are rejected with ArgumentNullException, not
            // ArgumentException, before any repository call is made.
            if (String.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));

            var mainCond = this.mainConductorRepository.Get(id, false);
            if (mainCond == null)
                throw new KeyNotFoundException(Res_Strings.err_UnknownDwgobject);

            // Only name, type and multiplier come from the record. AdditionalPercent comes from
            // the current preferences, so the same record yields a different model after
            // preferences change. Handle, lengths and parts keep their defaults.
            return new ConductorCadModel
            {
                Name = mainCond.PartId,
                ObjectType = mainCond.TypeId,
                AdditionalPercent = this.preferencesRepository.GetPreferences().AdditionalPercent,
                Multiplier = mainCond.Multiplier
            };
        }

        public ObservableCollection<ConductorWindowViewModel> GetConductorsForDialog(bool serviceLinesOnly)
        {
            var mainConds = this.mainConductorRepository.GetAll(serviceLinesOnly);
            var conds = new ObservableCollection<ConductorWindowViewModel>();
            foreach (var mainCond in mainConds)
            {
                // Because Value is read on MBL, Tmax, TmaxAnnual and Diameter, every record must
                // have all four set. A record with any of them null throws
                // InvalidOperationException, and no list is returned.
                conds.Add(new ConductorWindowViewModel(mainCond.PartId, mainCond.MBL.Value, mainCond.Tmax.Value, mainCond.TmaxAnnual.Value, mainCond.Diameter.Value, mainCond.TypeId));
            }
            return conds;
        }

        public Conductor GetConductor(ConductorCadModel condCad)
        {
            if (condCad == null) throw new ArgumentNullException(nameof(condCad));

            var cond = new Conductor
            {
                Name = condCad.Name,
                Handle = condCad.Handle,
                Number = condCad.Number,
                HeadingUserValue = condCad.HeadingUserValue,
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

            // The repository can return a type marked IsUnknownObjectType instead of null, which
            // the check below relies on.
            var objtype = this.objectTypeRepository.Get(condCad.ObjectType);

            cond.ObjectType = objtype;

            // An unknown type is still assigned. The user only gets a command-line notice naming
            // the object and the type used in its place.
            if (objtype.IsUnknownObjectType)
            {
                this.cadCommandLine.WriteMessage(
                    $"Объекту '{cond.Name}' присвоен неизвестный тип. Заменено на '{objtype.ID} - {objtype.LocalizedName}'");
            }

            // Parts and Parts_1m are converted separately and keep their own order. Each entry
            // goes through PartFactory, so an ID found in neither part database becomes a part
            // flagged IDnotFound rather than an error.
            foreach (var part in condCad.Parts)
            {
                var p = this.partFactory.GetPart(part);
                cond.Parts.Add(p);
            }

            foreach (var part in condCad.Parts_1m)
            {
                var p = this.partFactory.GetPart(part);
                cond.Parts_1m.Add(p);
            }

            return cond;
        }

        /// <summary>
        /// Returns null when no conductor has this ID, unlike GetConductor(string), which throws.
        /// The id is not checked for blank here.
        /// </summary>
        public TypeOfObject TryGetConductorType(string id)
        {
            var cond = this.mainConductorRepository.Get(id, false);
            if (cond != null)
            {
                return this.objectTypeRepository.Get(cond.TypeId);
            }
            return null;
        }

        public Branch CreateBranch(string name, double Tн, double z, double span)
        {
            // Only service-line records qualify. An unknown name returns null instead of throwing.
            var serviceLine = this.mainConductorRepository.GetServiceLine(name);
            if (serviceLine == null)
                return null;

            // Weight comes from the part with the same ID, requested with quantity 0. An ID found
            // in no part database gives weight 0, and here it is passed on unchecked.
            var part = this.partFactory.GetPart(name, 0, false, null);
            var weight = part.Weight;

            // The terrain-B vibration value is used whatever the terrain, falling back to
            // TmaxAnnual and then to 0.
            var tcvcA = serviceLine.TmaxAnnualVibB ?? serviceLine.TmaxAnnual ?? 0;
            return new Branch(serviceLine.PartId,
                serviceLine.Diameter.Value,
                weight,
                serviceLine.CrossSection.Value,
                serviceLine.ElasticModule.Value,
                serviceLine.Alpha.Value,
                serviceLine.Tmax.Value,
                serviceLine.TmaxAnnual.Value,
                tcvcA,
                Tн,
                z,
                span);
        }
         
        public QuaraVel.Core.Entities.Mech.Conductor CreateConductor(string name, double Tн, double x, double z, double z2, LineEnvironment env, bool preventVibrations)
        {
            var cond = this.mainConductorRepository.Get(name, true);
            if (cond == null)
                return null;

            var part = this.partFactory.GetPart(name, 0, false, null);
            var weight = part.Weight;
            // PartFactory gives zero weight for an ID found in neither part database, so a
            // conductor with no matching part fails here with a plain Exception.
            if (weight <= 0)
            {
                throw new Exception("Масса '" + name + "' должна быть больше нуля.");
            }

            var objtype = cond.TypeId;

            double vibrationalStrengthAgainstFatigue;
            // The value is chosen by exact, case-sensitive comparison of the type ID. OHLwire10 or
            // ucabel10 gives 10000, OHLwire35 or ucabel35 gives 35000, and any other type gives
            // 400.
            if (objtype == "OHLwire10" || objtype == "ucabel10")
            {
                vibrationalStrengthAgainstFatigue = 10000;
            }
            else if (objtype == "OHLwire35" || objtype == "ucabel35")
            {
                vibrationalStrengthAgainstFatigue = 35000;
            }
            else
            {
                vibrationalStrengthAgainstFatigue = 400;
            }

            // Picks the annual tension by terrain. OpenCoast uses TmaxAnnualVibA and Background
            // uses TmaxAnnualVibB, each only when set. Otherwise, for example Background with
            // TmaxAnnualVibB null, it falls back to TmaxAnnual, then 0.
            var tcvcA = (env.TypeOfTerritoryByWind == TypeOfTerrainByWind.OpenCoast && cond.TmaxAnnualVibA != null) ? cond.TmaxAnnualVibA.Value :
                (env.TypeOfTerritoryByWind == TypeOfTerrainByWind.Background && cond.TmaxAnnualVibB != null) ? cond.TmaxAnnualVibB.Value :
                cond.TmaxAnnual ?? 0;

            // Diameter, CrossSection, ElasticModule, Alpha, Tmax, TmaxAnnual, ClearancePop and
            // ClearanceUnpop must all be set on the record. Any null one throws
            // InvalidOperationException here.
            return new QuaraVel.Core.Entities.Mech.Conductor(cond.PartId,
                cond.Diameter.Value,
                weight,
                cond.CrossSection.Value,
                cond.ElasticModule.Value,
                cond.Alpha.Value,
                cond.Tmax.Value,
                cond.TmaxAnnual.Value,
                tcvcA,
                Tн,
                z,
                z2,
                vibrationalStrengthAgainstFatigue,
                cond.ClearancePop.Value,
                cond.ClearanceUnpop.Value,
                x,
                preventVibrations);
        }
    }
}
