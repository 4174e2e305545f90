/*
 * Turns catalogue records into drawing-side structure models and back. GetStructureCadModel builds
 * a StructureCadModel from the structure's database row and its bill of parts. GetStructure turns
 * such a model into a Structure entity, resolving the object type, parts and works through the
 * injected repositories and factories. The description, drawing-number and standard-project
 * lookups all go through FindStructure's LIKE-pattern search, first inside the country folder tree
 * and then across all visible project folders. Warnings go to the CAD command line rather than
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using Structure = QuaraVel.Core.Entities.Structure;

namespace QuaraVel.Infrastructure.DataAccess
{
    public class StructureFactory
    {
        private readonly StructureRepository structureRepository;
        private readonly StructuresPartsRepository structuresPartsRepository;
        private readonly StandardProjectsRepository standardProjectsRepository;
        private readonly ICommandLine cadCommandLine;
        private readonly IObjectTypeRepository objectTypeRepository;
        private readonly PartFactory partFactory;
        private readonly WorkFactory workFactory;

        public StructureFactory(
            StructureRepository structureRepository,
            StructuresPartsRepository structuresPartsRepository,
            StandardProjectsRepository standardProjectsRepository,
            ICommandLine cadCommandLine,
            IObjectTypeRepository objectTypeRepository,
            PartFactory partFactory,
            WorkFactory workFactory)
        {
            this.structureRepository = structureRepository;
            this.structuresPartsRepository = structuresPartsRepository;
            this.standardProjectsRepository = standardProjectsRepository;
            this.cadCommandLine = cadCommandLine;
            this.objectTypeRepository = objectTypeRepository;
            this.partFactory = partFactory;
            this.workFactory = workFactory;
        }

        /// <summary>
        /// Copies the drawing-side fields, then optionally fills database-derived project info and
        /// works. Parts are always merged by Id and sorted before being added.
        /// </summary>
        public Structure GetStructure(StructureCadModel model, bool fillProjectInfo = true, bool fillWorks = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            var structure = new Structure
            {
                Handle = model.Handle,
                Name = model.Name,
                Number = model.Number,
                BlockName = model.BlockName,
                X = model.X,
                Y = model.Y,
                Z = model.Z,
                MultilineNameIsAllowed = model.NameIsMTextAttribute,
                DescriptionUserValue = model.DescriptionUserValue,
                ProjectUserValue = model.ProjectUserValue,
                DrawingUserValue = model.DrawingUserValue,
                OverrideDescription = model.OverrideDescription,
                OverrideProject = model.OverrideProject,
                OverrideDrawing = model.OverrideDrawing,
                SchemeSymbol = model.SchemeSymbol,
                HeadingUserValue = model.HeadingUserValue,
            };

            // Each of the three getters calls FindStructure separately, so the same pattern search
            // runs three times per structure.
            if (fillProjectInfo)
            {
                structure.DescriptionDbValue = GetStructureDescription(structure.Name_firstRow);
                structure.ProjectDbValue = GetStructureStandardProjectName(structure.Name_firstRow);
                structure.DrawingDbValue = GetStructureDrawingNumber(structure.Name_firstRow);
            }

            var type = objectTypeRepository.Get(model.ObjectType);
            // An unknown type is still assigned to the structure. The user is only warned on the
            // command line, so building does not fail.
            if (type.IsUnknownObjectType)
            {
                cadCommandLine.WriteMessage(string.Format("Не удалось определить тип объекта '{0}'. Заменено на '{1} - {2}'", structure.Name, type.ID, type.LocalizedName));
            }
            structure.ObjectType = type;

            var mergedParts = new ObservableCollection<Part>();
            foreach (PartCadModel modelPart in model.Parts)
            {
                var part = partFactory.GetPart(modelPart.Id, modelPart.Quantity, modelPart.IsOn, modelPart.Comment);
                // Duplicate part Ids are folded into the first occurrence by adding quantities,
                // and the later part's IsOn and Comment are dropped. Example: A×2 then A×3 gives a
                // single A×5.
                if (mergedParts.Where(n => n.Id == part.Id).Any())
                {
                    mergedParts.Where(n => n.Id == part.Id).First().Quantity += part.Quantity;
                }
                else
                {
                    mergedParts.Add(part);
                }
            }
            // LINQ OrderBy is stable, so the second OrderBy becomes the primary key and Id only
            // breaks ties. Example: (Id 5, order 1), (Id 2, order 2), (Id 3, order 1) come out as
            // 3, 5, 2.
            foreach (var p in mergedParts.OrderBy(n => n.Id).OrderBy(n => n.TargetHeaderOrder))
            {
                structure.Parts.Add(p);
            }

            if (fillWorks)
            {
                // Unlike parts, works are added as they come, without merging duplicate Ids.
                foreach (var modelWork in model.Works)
                {
                    var work = workFactory.GetWork(modelWork.Id, modelWork.Quantity, modelWork.IsOn);
                    structure.Works.Add(work);
                }
            }

            return structure;
        }

        /// <summary>
        /// Builds a model for a catalogue structure id, throwing KeyNotFoundException when the id
        /// has no row. Handle and Number are left empty.
        /// </summary>
        public StructureCadModel GetStructureCadModel(string id)
        {
            var dbResult = structureRepository.Get(id);
            if (dbResult == null)
            {
                throw new KeyNotFoundException(string.Format(Resources.Res_Strings.err_UnknownDwgobject, id));
            }

            var model = new StructureCadModel
            {
                Handle = "", // странно, но Handle используется только конструкторами, извне не заполняется
                Name = id,
                Number = "",
                ObjectType = dbResult.TypeId,
                BlockName = dbResult.PlanSymbol,
                SchemeSymbol = dbResult.SchemeSymbol
            };

            var fullListOfParts = structuresPartsRepository.Get(id);

            // An empty bill of parts only produces a warning; the model is still returned with no
            // parts.
            if (fullListOfParts.Count() <= 0)
            {
                cadCommandLine.WriteMessage(string.Format(Resources.Res_Strings.err_BOMnotFound, model.Name));
            }

            foreach (var item in fullListOfParts)
            {
                var modelPart = new PartCadModel
                {
                    Id = item.PartId,
                    Formula = item.Quantity.ToString(CultureInfo.GetCultureInfo("en-US")),
                    Quantity = item.Quantity,
                    IsOn = true,
                    Comment = item.Comment ?? String.Empty
                };
                // Rows with the same part Id are summed into the first model part, mirroring the
                // merge in GetStructure.
                var sameStructures = model.Parts.FirstOrDefault(n => n.Id == modelPart.Id);
                if (sameStructures != null)
                {
                    sameStructures.Quantity += modelPart.Quantity;
                }
                else
                {
                    model.Parts.Add(modelPart);
                }
            }
            return model;
        }

        /// <summary>
        /// Returns an empty string when the name is blank or no catalogue structure matches.
        /// </summary>
        public string GetStructureDescription(string StructureNameFirstRow)
        {
            var st = FindStructure(StructureNameFirstRow);
            return st?.Name ?? String.Empty;
        }

        public string GetStructureDrawingNumber(string StructureNameFirstRow)
        {
            var st = FindStructure(StructureNameFirstRow);
            return st?.DrawingNumber ?? String.Empty;
        }

        /// <summary>
        /// Starts from the matched structure's standard project and walks up the parent chain to
        /// the first project with UseInLop set.
        /// </summary>
        public string GetStructureStandardProjectName(string StructureNameFirstRow)
        {
            var st = FindStructure(StructureNameFirstRow);
            if (st == null)
            {
                return String.Empty;
            }
            int stProjectId = st.StandardProjectId;

            var project = standardProjectsRepository.GetProject(stProjectId);
            // The loop stops on a null project (null == false is false), on a project marked for
            // use, or at a project whose ParentId is 0. In the last case the result is empty
            // unless that root project is marked.
            while (project?.UseInLop == false && project?.ParentId != 0)
            {
                project = standardProjectsRepository.GetProject(project.ParentId);
            }
            if (project != null && project.UseInLop == true)
            {
                return project.Number + " - " + project.Name;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Builds LIKE patterns from the name and searches the country folder tree before all
        /// visible project folders. It returns the first non-null match, or null.
        /// </summary>
        private QuaraVel.Core.Entities.Models.MainDB.Structure FindStructure(string structureIdFirstRow)
        {
            if (String.IsNullOrWhiteSpace(structureIdFirstRow))
            {
                return null;
            }

            // LIKE wildcards in the name itself are escaped, so "A_1" matches only "A_1" and not "AB1".
            var name = structureIdFirstRow.Replace("\\", "\\\\").Replace("_", "\\_").Replace("%", "\\%");
            // For the name MV-1 the patterns are MV-1, "MV-1 %", MV-1\_% and MV-1%. The last
            // pattern uses only the text before the first '+', so A1+B2+C3 also yields A1%. All
            // patterns go to Find together.
            var searchIds = new List<string>();
            searchIds.Add(name);
            searchIds.Add(name + " %"); //добавил с учетом задачи 508
            searchIds.Add(name + "\\_%"); //добавляем маску типа MV-1_*
            searchIds.Add(name + "%"); // добавляем маску MV-12* чтобы найти любую информацию по типу
            searchIds.Add(name.Split(new char[] { '+' }).First().Trim() + "%"); // добавляем случай и обрезать только первое слово до + и найти по маске
                                                                                               // это нужно для обработки случаев типа 1ПС85+2ПС25+К20+К20  и т.д.

            //первый приоритет - Файлы проекта
            int countryFolderId = standardProjectsRepository.GetFolderIdForCountry();
            // A folder id of 0 skips the country search, and only the search across the whole
            // visible tree runs.
            if (countryFolderId != 0)
            {
                var countryNestedFolders = standardProjectsRepository.GetAllNestedVisibleIds(countryFolderId);
                var resultInCountry = structureRepository.Find(searchIds, countryNestedFolders);

                if (resultInCountry != null)
                {
                    return resultInCountry;
                }
            }

            //второй приоритет - СТП
            var ids = standardProjectsRepository.GetAllNestedVisibleIds(0);
            var structureResult = structureRepository.Find(searchIds, ids);

            if (structureResult != null)
            {
                return structureResult;
            }

            return null;
        }

        /// <summary>
        /// Checks for an exact id through structureRepository.Get, not the pattern search
        /// FindStructure uses, so a name that only matches by prefix returns false.
        /// </summary>
        public bool IsContainedInMainDatabase(string structureId)
        {
            if (String.IsNullOrWhiteSpace(structureId))
            {
                return false;
            }
            var mdbStructure = structureRepository.Get(structureId);
            return mdbStructure != null;
        }
    }
}
