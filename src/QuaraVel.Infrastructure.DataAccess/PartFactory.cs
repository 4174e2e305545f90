/*
 * Resolves a part id by looking in the user database first, then the main database, and finally
 * building a placeholder marked as not found. Part results join the mapped row with the call's
 * quantity, BOM flag and comment, plus heading name and order from HeadingRepository;
 * main-database parts also get unit and supplier names. PartInfo results are lighter and carry no
 * heading lookup. A Part with no match has Weight 0, which ConductorFactory.CreateConductor
 * rejects.
 */
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class PartFactory
    {
        private readonly HeadingRepository headingRepository;
        private readonly UnitRepository unitRepository;
        private readonly SupplierRepository supplierRepository;
        private readonly MainDbRepos.PartRepository mainPartRepository;
        private readonly UserDbRepos.PartRepository userPartRepository;
        private readonly IMapper mapper;

        public PartFactory(HeadingRepository headingRepository, UnitRepository unitRepository, SupplierRepository supplierRepository, MainDbRepos.PartRepository mainPartRepository, UserDbRepos.PartRepository userPartRepository, IMapper mapper)
        {
            this.headingRepository = headingRepository;
            this.unitRepository = unitRepository;
            this.supplierRepository = supplierRepository;
            this.mainPartRepository = mainPartRepository;
            this.userPartRepository = userPartRepository;
            this.mapper = mapper;
        }

        public Part GetPart(PartCadModel part)
        {
            // Maps the CAD model's IsOn to useInTheBOM.
            return this.GetPart(part.Id, part.Quantity, part.IsOn, part.Comment);
        }

        public Part GetPart(string id, double quantity, bool useInTheBOM, string comment)
        {
            // When an id exists in both databases, the user row wins.
            var userPart = GetPartFromUserDB(id, quantity, useInTheBOM, comment);
            if (userPart != null) { return userPart; }

            var mainPart = GetPartFromMainDB(id, quantity, useInTheBOM, comment);
            if (mainPart != null) { return mainPart; }

            // Heading 0 is fetched for the placeholder, so the repository must have that heading.
            var undefinedHeading = headingRepository.GetHeading(0);
            var undefinedPart = new Part()
            {
                Id = id,
                Quantity = quantity,
                UseInTheBOM = useInTheBOM,
                Comment = comment ?? string.Empty,
                Id_default_heading = 0, //0 = неидентифицированные расходные материалы
                LongName = id,
                Code = string.Empty,
                Supplier = string.Empty,
                Unit = unitRepository.GetUnit("шт.").Name,
                Weight = 0,
                IDnotFound = true,
                IsUserPart = false,
                TargetHeaderName = undefinedHeading.Name,
                TargetHeaderOrder = undefinedHeading.Order
            };
            return undefinedPart;
        }

        public PartInfo GetPartInfo(string id)
        {
            var userPartInfo = GetPartInfoFromUserDb(id);
            if (userPartInfo != null) { return userPartInfo; }

            var mainPartInfo = GetPartInfoFromMainDb(id);
            if (mainPartInfo != null) { return mainPartInfo; }

            // Takes its unit from the same GetUnit lookup as the Part placeholder, so both report
            // the same unit.
            var undefinedPartInfo = new PartInfo()
            {
                Id = id,
                Name = id,
                Unit = unitRepository.GetUnit("шт.").Name,
                HeadingId = 0,
                IdNotFound = true,
                IsUserPart = false
            };

            return undefinedPartInfo;
        }

        private Part GetPartFromUserDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            var userDbPart = userPartRepository.Get(id);
            if (userDbPart == null) return null;

            // Only row fields go through the mapper; the call-specific fields and heading are set
            // after, so they win over anything mapped.
            var res = mapper.Map<Part>(userDbPart);
            res.Quantity = quantity;
            res.UseInTheBOM = useInTheBOM;
            res.Comment = comment ?? string.Empty;
            res.IDnotFound = false;
            res.IsUserPart = true;
            // The heading comes from the mapped Id_default_heading.
            var heading = headingRepository.GetHeading(res.Id_default_heading);
            res.TargetHeaderName = heading.Name;
            res.TargetHeaderOrder = heading.Order;
            return res;
        }

        private PartInfo GetPartInfoFromUserDb(string id)
        {
            var userDbPart = userPartRepository.Get(id);
            if (userDbPart == null) return null;

            // Name comes from the user row's LongName.
            var res = new PartInfo()
            {
                Id = userDbPart.Id,
                Name = userDbPart.LongName,
                Unit = userDbPart.Unit,
                Weight = userDbPart.Weight,
                HeadingId = userDbPart.HeadingId,
                IdNotFound = false,
                IsUserPart = true
            };
            return res;
        }

        public Part GetPartFromMainDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            var mainDbPart = mainPartRepository.Get(id);
            if (mainDbPart == null) return null;

            // Heading, unit and supplier are looked up by the row's ids; these names override
            // whatever the mapper set.
            var heading = headingRepository.GetHeading(mainDbPart.HeadingId);
            var unit = unitRepository.GetUnit(mainDbPart.UnitId);
            var supplier = supplierRepository.GetSupplier(mainDbPart.SupplierId);

            var res = mapper.Map<Part>(mainDbPart);
            // Overwrites the mapped id with the id that was asked for.
            res.Id = id;
            res.Quantity = quantity;
            res.UseInTheBOM = useInTheBOM;
            res.Comment = comment ?? string.Empty;
            res.IDnotFound = false;
            res.IsUserPart = false;
            res.TargetHeaderName = heading.Name;
            res.TargetHeaderOrder = heading.Order;
            res.Unit = unit.Name;
            res.Supplier = supplier.Name;

            return res;
        }

        public PartInfo GetPartInfoFromMainDb(string id)
        {
            var mainDbPart = mainPartRepository.Get(id);
            if (mainDbPart == null) return null;

            var unit = unitRepository.GetUnit(mainDbPart.UnitId);
            // Name comes from the main row's Name, where the user path uses LongName.
            var res = new PartInfo()
            {
                Id = mainDbPart.Id,
                Name = mainDbPart.Name,
                Unit = unit.Name,
                Weight = mainDbPart.Weight,
                HeadingId = mainDbPart.HeadingId,
                IdNotFound = false,
                IsUserPart = false
            };
            return res;
        }
    }
}
