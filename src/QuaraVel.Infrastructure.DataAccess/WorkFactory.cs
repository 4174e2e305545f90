/*
 * Resolves a work id to a Work or WorkInfo by checking the user database first and the main
 * database second, so a user entry with the same id hides the main one. When neither has it, a
 * placeholder carrying the id and IdNotFound = true is returned, so callers never receive null.
 * Full Work objects come from IMapper and then get the caller's quantity and on/off state, while
 * WorkInfo is copied field by field.
 */
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class WorkFactory
    {
        private readonly WorkRepository mainWorkRepository;

        private readonly UserDbRepos.WorkRepository userWorkRepository;
        private readonly IMapper mapper;

        public WorkFactory(WorkRepository mainWorkRepository, UserDbRepos.WorkRepository userWorkRepository, IMapper mapper)
        {
            this.mainWorkRepository = mainWorkRepository;
            this.userWorkRepository = userWorkRepository;
            this.mapper = mapper;
        }

        /// <summary>
        /// Takes only Id, Quantity and IsOn from the CAD model.
        /// </summary>
        public Work GetWork(WorkCadModel work)
        {
            return GetWork(work.Id, work.Quantity, work.IsOn);
        }

        public Work GetWork(string id, double quantity, bool isOn)
        {
            var workFromUser = GetWorkFromUserDB(id, quantity, isOn);
            if (workFromUser != null)
            {
                return workFromUser;
            }

            var workFromMain = GetWorkFromMainDB(id, quantity, isOn);
            if (workFromMain != null)
            {
                return workFromMain;
            }

            // This is the placeholder for an unknown id; IsUserWork is false because no source
            // matched.
            return new Work
            {
                Id = id,
                Quantity = quantity,
                IsOn = isOn,
                IsUserWork = false,
                IdNotFound = true
            };
        }

        /// <summary>
        /// Uses the same user-then-main order as GetWork, returning only id, name, unit and folder.
        /// </summary>
        public WorkInfo GetWorkInfo(string id)
        {
            var workFromUser = GetWorkInfoFromUserDB(id);
            if (workFromUser != null)
            {
                return workFromUser;
            }

            var workFromMain = GetWorkInfoFromMainDB(id);
            if (workFromMain != null)
            {
                return workFromMain;
            }

            return new WorkInfo
            {
                Id = id,
                IsUserWork = false,
                IdNotFound = true
            };
        }

        private Work GetWorkFromUserDB(string id, double quantity, bool isOn)
        {
            var work = userWorkRepository.Get(id);

            if (work == null)
            {
                return null;
            }

            // Quantity and IsOn are set after mapping, so the caller's values replace whatever the
            // mapper copied; the two flags mark the source.
            var result = mapper.Map<Work>(work);
            result.Quantity = quantity;
            result.IsOn = isOn;
            result.IsUserWork = true;
            result.IdNotFound = false;

            return result;
        }

        private WorkInfo GetWorkInfoFromUserDB(string id)
        {
            var work = userWorkRepository.Get(id);

            if (work == null)
            {
                return null;
            }

            // The user-database row supplies the unit through DefaultUnit, while the main-database
            // version below reads Unit.
            var result = new WorkInfo
            {
                Id = work.Id,
                Name = work.Name,
                Unit = work.DefaultUnit,
                FolderId = work.FolderId,
                IsUserWork = true,
                IdNotFound = false
            };

            return result;
        }

        /// <summary>
        /// This method is public, unlike its user-database counterpart, so callers can look up the
        /// main database alone and get null on a miss.
        /// </summary>
        public Work GetWorkFromMainDB(string id, double quantity, bool isOn)
        {
            var work = mainWorkRepository.Get(id);

            if (work == null)
            {
                return null;
            }

            var result = mapper.Map<Work>(work);
            result.Quantity = quantity;
            result.IsOn = isOn;
            result.IsUserWork = false;
            result.IdNotFound = false;

            return result;
        }

        private WorkInfo GetWorkInfoFromMainDB(string id)
        {
            var work = mainWorkRepository.Get(id);

            if (work == null)
            {
                return null;
            }

            var result = new WorkInfo
            {
                Id = work.Id,
                Name = work.Name,
                Unit = work.Unit,
                FolderId = work.FolderId,
                IsUserWork = false,
                IdNotFound = false
            };

            return result;
        }
    }
}
