/*
 * Registers AutoCAD commands for editing and importing the user equipment database, opening the
 * help page, and dimensioning a run of blocks along a polyline. Most command entry points hand
 * their work to WrapMethod. The dimension path starts in JigDimensions, which picks the nearly
 * straight stretch of polyline around the picked point and copies it into a temporary polyline.
 * FindBlocksOnLine, optionally narrowed by FilterPolesFromBlocks, collects the blocks near that
 * stretch with their positions projected onto it. After the user drags the dimension line into
 * place, DrawDimensions writes the dimensions, while SetDimOptions lets the user adjust the
 * tolerances and the poles-only flag that JigDimensions takes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using QuaraVel.Application.Services;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;

namespace QuaraVel.Application.Plugin
{
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public partial class Commands
    {
        [CommandMethod("ESMT_EDIT_USERDB")]
        public void EditUserDBCommand()
        {
            WrapMethod(() => editUserDBCommand.Run());
        }

        [CommandMethod("ESMT_HELP")]
        public void HelpCommand()
        {
            var url = "http://docs.example/manual";
            // The help address depends on the Location preference; the two checks compare against
            // distinct values, so at most one overrides the default, and any other location keeps
            // the default manual address.
            if (preferencesRepository.GetPreferences().Location == "uk_sic") url = "https://support-one.example/design/cad.html";
            if (preferencesRepository.GetPreferences().Location == "ru_fora") url = "https://support-two.example/design/cad";
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true // OS -- launch the URL given in `fileName` with its default handler.
            });
        }

        /// <summary>
        /// Команда, импортирующая xml-файл пользовательской библиотеку оборудования в используемую плагином бд
        /// </summary>
        [CommandMethod("ESMT_IMPORT_USER_DATABASE")]
        public void ImportUserDataBaseCommand()
        {
            WrapMethod(ImportUserDataBase);
        }

        private void ImportUserDataBase()
        {
            // The write check runs before the file dialog, so the user is never asked to pick a
            // file that could not be stored in a read-only database file.
            if (!IOHelper.CanWrite(preferencesRepository.GetPreferences().UserDBFile))
            {
                MessageBox.Show(Res_Strings.fileAccessDenied, "", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            var openFileDialog = new OpenFileDialog
            {
                Filter = "xml|*.xml",
                InitialDirectory = pluginEnvironment.ResourcesFolder
            };
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; false or null (cancelled or closed) ends the
            // import with no changes.
            if (result != true) return;

            try
            {
                // A file that fails to load throws inside the try and is reported by the catch
                // below.
                var userDatabase = new UserDatabase(openFileDialog.FileName);
                foreach (var userDatabaseStructure in userDatabase.Structures)
                {
                    // Structures are inserted one at a time, while parts are first mapped from the
                    // core UserPart entities to the UserDB Part model and then inserted as one
                    // collection.
                    userDbStructureRepository.Insert(userDatabaseStructure);
                }

                var userDatabasePart =
                    mapper.Map<IEnumerable<Core.Entities.UserPart>, IEnumerable<Core.Entities.Models.UserDB.Part>>(
                        userDatabase.Parts);
                userPartRepository.Insert(userDatabasePart);
            }
            catch (System.Exception ex)
            {
                // Any exception from loading, mapping or inserting is shown to the user;
                // structures inserted before a failing part insert stay, as this method does no
                // rollback.
                MessageBox.Show(ex.Message, Res_Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        [CommandMethod("ESMT_LINE_SCHEME", CommandFlags.NoBlockEditor)]
        public void LineSchemeCommand()
        {
            WrapMethod(LineScheme);
        }

        /// <summary>
        /// Расставляет размерные линии вдоль полилинии
        /// </summary>
        /// <param name="plineId">Полилиния</param>
        /// <param name="pickedPoint">Точка на полилинии</param>
        /// <param name="blockToLineTolerance">Максимальное расстояние от блока до полилинии</param>
        /// <param name="angleTolerance">Минимальный угол между сегментона в котором размер не разбивается</param>
        /// <param name="polesOnly">Ставить размеры только между опорами</param>
        private void JigDimensions(ObjectId plineId, Point3d pickedPoint, double blockToLineTolerance, double angleTolerance, bool polesOnly)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The object is opened for read with erased objects allowed and forced open on
                // locked layers; the as-cast yields null for an id that is not a Polyline.
                var pline = tr.GetObject(plineId, OpenMode.ForRead, false, true) as Polyline;
                // At least two vertices are needed to form one segment.
                if (pline.NumberOfVertices < 2)
                {
                    cadCommandLine.WriteMessage(Res_Strings.ed_InvalidObjectType);
                    return;
                }
                // After confirmation, arc segments are flattened to straight ones, because the
                // steps below read segments through GetLineSegment2dAt, which handles only line
                // segments.
                if (pline.HasBulges)
                {
                    if (!Confirm(Res_Strings.ap_StraightenBulges, Res_Strings.Information, yesNo: false, question: true))
                        return;
                    pline.UpgradeOpen();
                    for (var i = 0; i < pline.NumberOfVertices - 1; ++i)
                    {
                        if (pline.GetSegmentType(i) == SegmentType.Arc)
                            pline.SetBulgeAt(i, 0);
                    }
                }
                // Находим траекторию, проходящую через ближайший к курсору сегмент
                Point3d pickedPointOnLine = pline.GetClosestPointTo(pickedPoint, false);
                // A polyline parameter is the vertex index plus the fraction along the segment, so
                // flooring it gives the segment index; for example, parameter 2.4 is segment 2.
                int closestSegmentIndex = (int)Math.Floor(pline.GetParameterAtPoint(pickedPointOnLine));
                int startIndex;
                int j;
                int endIndex;
                // A pick at the very last vertex floors to NumberOfVertices-1, which starts no
                // segment, so it is moved back to the last segment.
                int closestSegmentIndex1 = (closestSegmentIndex == pline.NumberOfVertices - 1) ? closestSegmentIndex - 1: closestSegmentIndex;
                startIndex = closestSegmentIndex1;
                endIndex = closestSegmentIndex1;
                // Walks forward from the picked segment while each turn to the next segment stays
                // below angleTolerance; the bound NumberOfVertices-2 keeps j+1 a valid segment
                // index. With five vertices (segments 0 to 3), a pick on segment 1 and only gentle
                // turns, endIndex grows to 3.
                for (j = closestSegmentIndex1; j < pline.NumberOfVertices - 2; j++)
                {
                    var curLSeg = pline.GetLineSegment2dAt(j);
                    var nextLSeg = pline.GetLineSegment2dAt(j + 1);
                    if (Math.Abs(cadUtils.GetLineTurnAngle(curLSeg, nextLSeg)) >= angleTolerance)
                    {
                        break;
                    }
                    endIndex = j+1;
                }

                int endIndex1;
                // Walks backward the same way, comparing each segment with the previous one and
                // stopping at the first sharp turn or at segment 0.
                for (endIndex1 = closestSegmentIndex1; endIndex1 > 0; endIndex1--)
                {
                    var curLSeg = pline.GetLineSegment2dAt(endIndex1);
                    var prevLSeg = pline.GetLineSegment2dAt(endIndex1-1);
                    var angle = Math.Abs(cadUtils.GetLineTurnAngle(curLSeg, prevLSeg));
                    if (angle >= angleTolerance)
                    {
                        break;
                    }
                    startIndex = endIndex1-1;
                }

                // The stretch covers segments startIndex to endIndex, so it needs
                // endIndex-startIndex+2 vertices, and the extra end vertex is added when j reaches
                // endIndex. This polyline is never added to the database; it serves only as
                // geometry for projection and ordering.
                var newPline = new Polyline(endIndex-startIndex+1);

                var k = 0;
                for (j = startIndex; j <= endIndex; j++, k++)
                {
                    newPline.AddVertexAt(k, pline.GetPoint2dAt(j), 0, 0, 0);
                    if (j != endIndex) continue;
                    newPline.AddVertexAt(k+1, pline.GetPoint2dAt(j+1), 0, 0, 0);
                }

                // Blocks are searched against the trimmed polyline, so blocks beyond a sharp turn
                // are left out.
                var blocksOnLine = FindBlocksOnLine(newPline, blockToLineTolerance);
                if (polesOnly)
                {
                    blocksOnLine = FilterPolesFromBlocks(blocksOnLine);
                }
                // Fewer than two blocks cannot produce a dimension.
                if (blocksOnLine.Count() < 2)
                {
                    cadCommandLine.WriteMessage(Res_Strings.ed_FoundLessThanRwoPoles);
                    return;
                }

                // Sorting by the parameter on the trimmed polyline orders the projected points
                // along the path from its start, which is what makes neighbours pair up in
                // DrawDimensions.
                var pointsList = blocksOnLine.OrderBy(n => n.Item3).Select(n => n.Item2).ToList();
                var jigger = new MultiDimJig();
                var jigResult = jigger.DragMe(pointsList, out var dimLinePoint);

                // Dimensions are drawn only when the drag ends with OK; the transaction commits in
                // either case, which keeps any straightened bulges.
                if (jigResult.Status == PromptStatus.OK)
                {
                    // Рисуем размеры
                    DrawDimensions(pointsList, dimLinePoint);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Each value is passed by ref, so the caller's current value becomes the prompt default
        /// and stays unchanged unless the user enters a new one. Cancelling a prompt returns at
        /// once and leaves the later values as they were.
        /// </summary>
        private void SetDimOptions(ref double blockToLineTolerance,
            ref double angleTolerance, ref bool polesOnly)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var blockToLinePo = new PromptDoubleOptions($"{Environment.NewLine}{Res_Strings.dim_BlockToLineTolerance}")
            {
                UseDefaultValue = true,
                DefaultValue = blockToLineTolerance
            };
            var blockToLineDr = ed.GetDouble(blockToLinePo);
            if (blockToLineDr.Status == PromptStatus.OK)
            {
                blockToLineTolerance = blockToLineDr.Value;
            }
            else
            {
                return;
            }

            var angleTolerancePo = new PromptDoubleOptions($"{Environment.NewLine}{Res_Strings.dim_AngleTolerance}")
            {
                UseDefaultValue = true,
                DefaultValue = angleTolerance
            };
            var angleToleranceDr = ed.GetDouble(angleTolerancePo);
            if (angleToleranceDr.Status == PromptStatus.OK)
            {
                angleTolerance = angleToleranceDr.Value;
            }
            else
            {
                return;
            }

            // The Yes and No keywords come from localized resources, with Yes as the default;
            // polesOnly is set only when a keyword is returned.
            var polesOnlyPo = new PromptKeywordOptions($"{Environment.NewLine}{Res_Strings.dim_PolesOnly}");
            var k1 = Res_Strings.Yes;
            var k2 = Res_Strings.No;
            polesOnlyPo.Keywords.Add(k1);
            polesOnlyPo.Keywords.Add(k2);
            polesOnlyPo.Keywords.Default = k1;
            polesOnlyPo.AllowArbitraryInput = false;
            polesOnlyPo.AllowNone = false;
            var pr = ed.GetKeywords(polesOnlyPo);
            if (pr.Status == PromptStatus.OK)
            {
                polesOnly = pr.StringResult == k1;
            }
        }

        /// <summary>
        /// Метод нахождения блоков рядом с логической линейной обработкой
        /// </summary>
        /// <param name="pline"> полилиния, вдоль которой находятся блоки </param>
        /// <param name="precision"> допуск </param>
        private List<Tuple<ObjectId, Point3d, double>> FindBlocksOnLine(Polyline pline, double precision)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<Tuple<ObjectId, Point3d, double>> tupleList = new List<Tuple<ObjectId, Point3d, double>>();
            // The BlockReference class descriptor lets each id be tested by its class before the
            // object is opened.
            RXClass rxClassOfBlock = RXObject.GetClass(typeof(BlockReference));
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelsp = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // Every entity in the current space, not only in model space, is scanned.
                foreach (ObjectId id in modelsp)
                {
                    if (id.ObjectClass.IsDerivedFrom(rxClassOfBlock))
                    {
                        BlockReference blockReference = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                        var pointOnBlock = blockReference.Position;
                        var pointOnLine = pline.GetClosestPointTo(blockReference.Position, false);
                        // A block counts when its insertion point is strictly closer than
                        // precision to the polyline; the stored point is the projection onto the
                        // line, and the parameter is its position along it.
                        if (pointOnBlock.DistanceTo(pointOnLine) < precision)
                        {
                            var parameter = pline.GetParameterAtPoint(pointOnLine);
                            tupleList.Add(new Tuple<ObjectId, Point3d, double>(blockReference.ObjectId, pointOnLine, parameter));
                        }
                    }
                }
                tr.Commit();
            }
            return tupleList;
        }

        private List<Tuple<ObjectId, Point3d, double>> FilterPolesFromBlocks(List<Tuple<ObjectId, Point3d, double>> blocks)
        {
            var blocksFiltered = new List<Tuple<ObjectId, Point3d, double>>();
            foreach (var block in blocks)
            {
                var blockId = block.Item1;
                // Only structure-type blocks whose object type the repository reports as a pole
                // are kept, in their input order.
                var (_, slGeneralType) = cadUtils.GetTypesFromCADEntity(blockId);
                if (slGeneralType != SLGeneralType.Structure) continue;
                StructureCadModel structureModel = factoryCAD.CreateStructureCadModel(blockId);
                if (objectTypeRepository.IsPole(structureModel.ObjectType))
                {
                    blocksFiltered.Add(block);
                }
            }
            return blocksFiltered;
        }

        private void DrawDimensions(List<Point3d> points, Point3d dimLinePoint)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            // The document is locked while the new entities are written.
            using (DocumentLock docLock = doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelsp = (BlockTableRecord)tr.GetObject(curDb.CurrentSpaceId, OpenMode.ForWrite, false);
                // One aligned dimension is made for each consecutive pair, so n points give n-1
                // dimensions, all passing through the same dragged dimension line point.
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var ad = new AlignedDimension();
                    ad.SetDatabaseDefaults();
                    ad.XLine1Point = points[i];
                    ad.XLine2Point = points[i+1];
                    ad.DimLinePoint = dimLinePoint;
                    ad.DimensionStyle = curDb.Dimstyle;
                    ad.Layer = cadUtils.MakeLayerForAnnotations();
                    modelsp.AppendEntity(ad);
                    tr.AddNewlyCreatedDBObject(ad, true);
                }
                tr.Commit();
            }
        }
    }
}
