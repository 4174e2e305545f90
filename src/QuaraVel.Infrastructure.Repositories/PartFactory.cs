/*
 * Resolves a part ID into a Part by trying the user database first, then the main database, and
 * finally building a fallback part. The caller's quantity, BOM flag and comment always override
 * what a stored record holds, with a null comment becoming an empty string. Heading, unit and
 * supplier are looked up by ID to fill in display names. A user part shadows a main part with the
 * same ID.
 */
using AutoMapper;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.Repositories.MainDbRepos;

namespace QuaraVel.Infrastructure.Repositories
{
    public class PartFactory
    {
        private readonly HeadingRepository headingRepository;
        private readonly UnitRepository unitRepository;
        private readonly SupplierRepository supplierRepository;
        private readonly PartRepository mainPartRepository;
        private readonly UserDbRepos.PartRepository userPartRepository;

        public PartFactory(HeadingRepository headingRepository,
            UnitRepository unitRepository,
            SupplierRepository supplierRepository,
            PartRepository mainPartRepository,
            UserDbRepos.PartRepository userPartRepository)
        {
            this.headingRepository = headingRepository;
            this.unitRepository = unitRepository;
            this.supplierRepository = supplierRepository;
            this.mainPartRepository = mainPartRepository;
            this.userPartRepository = userPartRepository;
        }

        public Part GetPart(PartCadModel part)
        {
            // Unpacks the CAD part entry's ID, quantity, on flag and comment into the lookup
            // below.
            return this.GetPart(part.Id, part.Quantity, part.IsOn, part.Comment);
        }

        public Part GetPart(string id, double quantity, bool useInTheBOM, string comment)
        {
            var p = this.GetPartFromUserDB(id, quantity, useInTheBOM, comment);
            if (p != null) return p;

            p = this.GetPartFromMainDB(id, quantity, useInTheBOM, comment);
            if (p != null) return p;

            // Heading 0 is the target heading for IDs found nowhere, matching Id_default_heading
            // below.
            var heading = this.headingRepository.GetHeading(0);

            // The fallback is flagged IDnotFound and uses the ID as its long name. It has weight 0
            // and the unit stored under the name 'шт.'. CreateConductor rejects such a part
            // because of its zero weight.
            p = new Part
            {
                ID_element = id,
                Quantity = quantity,
                UseInTheBOM = useInTheBOM,
                Comment = comment ?? string.Empty,
                Id_default_heading = 0,
                LongName = id,
                Code = string.Empty,
                Supplier = string.Empty,
                Unit = this.unitRepository.GetUnit("шт.").Name,
                Weight = 0.0,
                IDnotFound = true,
                IsUserPart = false,
                TargetHeaderName = heading.Name,
                TargetHeaderOrder = heading.Order
            };

            return p;
        }

        private Part GetPartFromUserDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            var userPart = this.userPartRepository.Get(id);

            if (userPart == null)
            {
                return null;
            }

            // Only the per-use fields are overwritten after mapping. The heading is resolved from
            // the record's own default heading ID.
            var p = Mapper.Map<Part>(userPart);
            p.Quantity = quantity;
            p.UseInTheBOM = useInTheBOM;
            p.Comment = comment ?? string.Empty;
            p.IDnotFound = false;
            p.IsUserPart = true;

            var heading = this.headingRepository.GetHeading(p.Id_default_heading);
            p.TargetHeaderName = heading.Name;
            p.TargetHeaderOrder = heading.Order;

            return p;
        }

        public Part GetPartFromMainDB(string id, double quantity, bool useInTheBOM, string comment)
        {
            var mainPart = this.mainPartRepository.Get(id);

            if (mainPart == null)
            {
                return null;
            }

            // Heading, unit and supplier are looked up before mapping. Their Name values are then
            // written over the mapped part.
            var heading = this.headingRepository.GetHeading(mainPart.HeadingId);
            var unit = this.unitRepository.GetUnit(mainPart.UnitId);
            var supplier = this.supplierRepository.GetSupplier(mainPart.SupplierId);

            var p = Mapper.Map<Part>(mainPart);
            // ID_element is set to the requested ID after mapping, so it always matches what the
            // caller asked for.
            p.ID_element = id;
            p.Quantity = quantity;
            p.UseInTheBOM = useInTheBOM;
            p.Comment = comment ?? string.Empty;
            p.IDnotFound = false;
            p.IsUserPart = false;
            p.TargetHeaderName = heading.Name;
            p.TargetHeaderOrder = heading.Order;
            p.Unit = unit.Name;
            p.Supplier = supplier.Name;

            return p;
        }
    }
}
