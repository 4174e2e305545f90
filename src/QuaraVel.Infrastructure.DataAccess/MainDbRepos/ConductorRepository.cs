/*
 * Loads conductor records from the main database's Conductors table. The two clearance values come
 * from localized columns when those are non-NULL and from the base ClearancePop and ClearanceUnpop
 * columns otherwise. GetColumnNames resolves the localized names on first use and caches them in
 * fields, so every query method calls it before building its SELECT. The shared
 * whereOnlyForMechCalcuation filter keeps only rows whose mechanical-calculation inputs are all
 * non-NULL. GetAll and GetServiceLine always apply it, Get applies it on request, and
 * GetAllUnfiltered skips it.
 */
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Models.MainDB;
using Conductor = QuaraVel.Core.Entities.Models.MainDB.Conductor;
using System.Collections.Generic;
using System.Data;

namespace QuaraVel.Infrastructure.DataAccess.MainDbRepos
{
    public class ConductorRepository
    {
        private readonly MainDbProvider mainDbProvider;
        private readonly TableInfoHelper tableInfoHelper;

        /// <summary>
        /// These are the cached localized clearance column names. Null means they are not resolved
        /// yet.
        /// </summary>
        private string clearancePopCol = null;
        private string clearanceUnpopCol = null;

        /// <summary>
        /// The conditions are joined with AND, and callers prefix them with WHERE or AND. The
        /// trailing space lets further clauses be appended after them.
        /// </summary>
        private readonly string whereOnlyForMechCalcuation = "Diameter IS NOT NULL " +
                "AND Tmax IS NOT NULL " +
                "AND CrossSection IS NOT NULL " +
                "AND ElasticModule IS NOT NULL " +
                "AND Alpha IS NOT NULL " +
                "AND MBL IS NOT NULL " +
                "AND Tmax IS NOT NULL " +
                "AND TmaxAnnual IS NOT NULL " +
                "AND ClearancePop IS NOT NULL " + 
                "AND ClearanceUnpop IS NOT NULL ";

        public ConductorRepository(MainDbProvider mainDbProvider, TableInfoHelper tableInfoHelper)
        {
            this.mainDbProvider = mainDbProvider;
            this.tableInfoHelper = tableInfoHelper;
        }

        private void GetColumnNames(IDbConnection conn)
        {
            if (clearancePopCol == null) clearancePopCol = tableInfoHelper.GetLocalizedColumnName(conn, "Conductors", "ClearancePop", LocalizationType.ZeroOne);
            if (clearanceUnpopCol == null) clearanceUnpopCol = tableInfoHelper.GetLocalizedColumnName(conn, "Conductors", "ClearanceUnpop", LocalizationType.ZeroOne);
        }

        /// <summary>
        /// When serviceLinesOnly is true, only rows with TypeId 'OHLwire' are kept, in addition to
        /// the mechanical filter.
        /// </summary>
        public IEnumerable<Conductor> GetAll(bool serviceLinesOnly = false)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                var sql = "SELECT PartId, Multiplier, TypeId, " +
                    "Diameter, CrossSection, ElasticModule, Alpha, MBL, Tmax, TmaxAnnual, TmaxAnnualVibA, TmaxAnnualVibB, LmaxVibA, LmaxVibB, " +
                    "COALESCE(" + clearancePopCol + ", ClearancePop) as ClearancePop, COALESCE(" + clearanceUnpopCol + ", ClearanceUnpop) as ClearanceUnpop " + 
                    "FROM Conductors WHERE " + whereOnlyForMechCalcuation;

                if (serviceLinesOnly)
                {
                    // This clause goes after the mechanical filter, which ends with a space, so
                    // the two join into one valid condition.
                    sql = sql + " " + "AND TypeId == 'OHLwire'";
                }
                return conn.Query<Conductor>(sql);
            }
        }

        /// <summary>
        /// Uses the same column list as GetAll but no WHERE clause, so rows with missing mechanical
        /// values are returned too.
        /// </summary>
        public IEnumerable<Conductor> GetAllUnfiltered()
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                var sql = "SELECT PartId, Multiplier, TypeId, " +
                    "Diameter, CrossSection, ElasticModule, Alpha, MBL, Tmax, TmaxAnnual, TmaxAnnualVibA, TmaxAnnualVibB, LmaxVibA, LmaxVibB, " +
                    "COALESCE(" + clearancePopCol + ", ClearancePop) as ClearancePop, COALESCE(" + clearanceUnpopCol + ", ClearanceUnpop) as ClearanceUnpop " +
                    "FROM Conductors";
                return conn.Query<Conductor>(sql);
            }
        }

        /// <summary>
        /// Returns the first conductor with this PartId, or null. When forMechCalculation is true,
        /// a conductor missing any required value also yields null.
        /// </summary>
        public Conductor Get(string id, bool forMechCalculation=false)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);
                var whereClause = "PartId = @Id ";
                // The trailing space in 'PartId = @Id ' keeps it separate from the appended AND.
                if (forMechCalculation) { whereClause = whereClause + "AND " + whereOnlyForMechCalcuation; }

                var sql = "SELECT PartId, Multiplier, TypeId, " +
                    "Diameter, CrossSection, ElasticModule, Alpha, MBL, Tmax, TmaxAnnual, TmaxAnnualVibA, TmaxAnnualVibB, LmaxVibA, LmaxVibB, " +
                    "COALESCE(" + clearancePopCol + ", ClearancePop) as ClearancePop, COALESCE(" + clearanceUnpopCol + ", ClearanceUnpop) as ClearanceUnpop " +
                    "FROM Conductors WHERE " + whereClause;
                return conn.QueryFirstOrDefault<Conductor>(sql, new { Id = id });
            }
        }

        /// <summary>
        /// Requires a PartId match, TypeId 'OHLwire' and the mechanical filter. It returns null if
        /// the conductor exists but fails any of these.
        /// </summary>
        public Conductor GetServiceLine(string id)
        {
            using (IDbConnection conn = mainDbProvider.NewConnection())
            {
                GetColumnNames(conn);

                var whereClause = "PartId = @Id AND TypeId == 'OHLwire' AND " + whereOnlyForMechCalcuation;
                var sql = "SELECT PartId, Multiplier, TypeId, " +
                    "Diameter, CrossSection, ElasticModule, Alpha, MBL, Tmax, TmaxAnnual, TmaxAnnualVibA, TmaxAnnualVibB, LmaxVibA, LmaxVibB, " +
                    "COALESCE(" + clearancePopCol + ", ClearancePop) as ClearancePop, COALESCE(" + clearanceUnpopCol + ", ClearanceUnpop) as ClearanceUnpop " +
                    "FROM Conductors WHERE " + whereClause;
                return conn.QueryFirstOrDefault<Conductor>(sql, new { Id = id });
            }
        }
    }
}
