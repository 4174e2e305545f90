/*
 * Lays out poles along a user-chosen stretch of a flat polyline and inserts a pole block at each
 * position. AutomaticPlacementOfPoles checks and prepares the polyline and asks for the stretch,
 * and can split long segments through AddVerticesToPolyline. It then cuts each segment into spans
 * with GetLimitedSpan and CalcSpans, and passes the resulting point list to DrawPoles and,
 * optionally, to DrawDimensions. While the user picks points, the pline and vertices fields are
 * shared with MyInputMonitor and GetClosestVertexIndex, so they must be filled before the point
 * prompts. Every drawing change happens inside the main transaction, which is committed only at
 * the end.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace QuaraVel.Application.Plugin
{
	/// <summary>
	/// Holds the polyline being processed between the prompt stage and the placement stage, so one
	/// instance handles one placement run at a time.
	/// </summary>
	public class AutoPlacer
	{
		/// <summary>
		/// The selected polyline and a snapshot of its vertex positions; GetClosestVertexIndex
		/// reads both, so they must describe the same vertex count when it is called.
		/// </summary>
		private Polyline pline;
		private Point3d[] vertices;

		private readonly StructureFactory structureFactory;
		private readonly StructureRepository userDbStructureRepository;
		private readonly CADUtils cadUtils;
		private readonly IMapper mapper;

		public AutoPlacer(
			StructureFactory structureFactory,
			CADUtils cadUtils,
			StructureRepository userDbStructureRepository,
			IMapper mapper)
		{
			this.cadUtils = cadUtils;
			this.structureFactory = structureFactory;
			this.userDbStructureRepository = userDbStructureRepository;
			this.mapper = mapper;
		}

		/// <summary>
		/// Runs the whole placement: validation, user prompts, optional segment splitting, span
		/// layout, pole insertion and dimensions. Returning early at any prompt leaves the
		/// transaction uncommitted, so edits already made to the polyline, such as straightened
		/// arcs, are not kept.
		/// </summary>
		public void AutomaticPlacementOfPoles(PlacementVariant variant)
		{
			// The intermediate span must be the largest, because it is the upper limit for the
			// middle spans that sit between the anchor-type end spans.
			if (variant.MaxSpanInt < variant.MaxSpanAngularInt || variant.MaxSpanInt < variant.MaxSpanAnc)
				throw new ArgumentException(Res_Strings.ap_IntSpanIsNotTheBiggest);

			var cadDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			var editor = cadDocument.Editor;
			bool ascendingOrder = true;

			var polylineOptions = new PromptEntityOptions($"{Environment.NewLine}{Res_Strings.ed_SelectFlatPolyline}");
			polylineOptions.SetRejectMessage($"{Environment.NewLine}{Res_Strings.ed_InvalidObjectType}");
			polylineOptions.AddAllowedClass(typeof(Polyline), true);

			var selectObject = editor.GetEntity(polylineOptions);
			if (selectObject.Status != PromptStatus.OK) return;

			// Item2 of the tuple is the general type; a non-fiber polyline is still accepted if
			// the user answers Yes.
			var cadType = cadUtils.GetTypesFromCADEntity(selectObject.ObjectId).Item2;
			if (cadType != SLGeneralType.Fiber)
			{
				if (MessageBox.Show(Res_Strings.ap_UnknownPolylineTtype, Res_Strings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
			}

			using (Transaction transaction = cadDocument.Database.TransactionManager.StartTransaction())
			{
				pline = transaction.GetObject(selectObject.ObjectId, OpenMode.ForRead, false, true) as Polyline;

				// Verification of coincidence of adjacent vertices
				bool adjacentVerticesCoincide = false;
				// Compares every pair of vertices, not only neighbours, and stops at the first
				// pair closer than 0.1 m after conversion to meters.
				for (int i = 0; i < pline.NumberOfVertices; i++)
				{
					if (adjacentVerticesCoincide) break;
					var p1 = pline.GetPoint3dAt(i);
					for (int j = 0; j < pline.NumberOfVertices; j++)
					{
						if (i == j) continue;
						var p2 = pline.GetPoint3dAt(j);
						var distance = p1.DistanceTo(p2);
						if (cadUtils.ConvertUnitsToMeters(distance) <= 0.1)
						{
							adjacentVerticesCoincide = true; break;
						}
					}
				}
				if (adjacentVerticesCoincide && MessageBox.Show(Res_Strings.ap_VerticesCoincide, Res_Strings.Warning, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel) return;

				// Straighten arcs dialog if exists
				if (pline.HasBulges)
				{
					if (MessageBox.Show(Res_Strings.ap_StraightenBulges, Res_Strings.Information, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel) return;
					// Setting a bulge to 0 turns an arc segment into a straight chord between the
					// same two vertices, so later code can use GetLineSegmentAt.
					pline.UpgradeOpen();
					for (int v = 0; v < pline.NumberOfVertices - 1; v++)
						if (pline.GetSegmentType(v) == SegmentType.Arc)
							pline.SetBulgeAt(v, 0);
				}

				// Calculating turn angles
				double[] rotationAngles = new double[pline.NumberOfVertices];
				// The first and last vertices have no turn, so their entries stay 0; vertex i gets
				// the turn from segment i-1 into segment i.
				for (int i = 1; i < pline.NumberOfVertices - 1; ++i)
				{
					var lineSegment1 = pline.GetLineSegment2dAt(i - 1);
					var lineSegment2 = pline.GetLineSegment2dAt(i);
					rotationAngles[i] = cadUtils.GetLineTurnAngle(lineSegment1, lineSegment2);
				}

				// Checking angular anchor pole angle
				if (rotationAngles.Max(n => Math.Abs(n)) > variant.MaxAngularAnchorAngle)
				{
					// The largest absolute turn is compared with the anchor limit only to warn;
					// placement still continues if the user presses OK.
					string message = string.Format(Res_Strings.ap_TooBigRotationAngle, variant.MaxAngularAnchorAngle.ToString());
					if (MessageBox.Show(message, Res_Strings.Warning, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel) return;
				}

				// Save vertices to global variable
				vertices = new Point3d[pline.NumberOfVertices];
				// Copied out so the point monitor can look up positions without reading the
				// polyline during input.
				for (int i = 0; i < pline.NumberOfVertices; i++)
					vertices[i] = pline.GetPoint3dAt(i);

				// Set work area
				int startVertex = 0;
				int endVertex = 0;

				var pointsOnLine = new List<PointOnLine>();

				try
				{
					// Subscribed before the prompts and removed in finally, so the vertex marker
					// shows only during these two picks.
					editor.PointMonitor += new PointMonitorEventHandler(MyInputMonitor);
					var startPointOptions = new PromptPointOptions($"{Environment.NewLine}{Res_Strings.ed_ChooseStartPointOr}");
					startPointOptions.Keywords.Add(Res_Strings.ed_AllPolyline);
					var startPointResult = editor.GetPoint(startPointOptions);

					// The keyword selects the whole polyline, from its first vertex to its last.
					if (startPointResult.Status == PromptStatus.Keyword)
					{
						startVertex = 0;
						endVertex = pline.NumberOfVertices - 1;
						ascendingOrder = true;
					}
					else if (startPointResult.Status == PromptStatus.OK)
					{
						var p0 = startPointResult.Value;
						// GetPoint returns UCS coordinates, while vertices are stored in WCS, so
						// the pick is transformed before the nearest vertex is found.
						var index0 = GetClosestVertexIndex(p0.TransformBy(editor.CurrentUserCoordinateSystem));
						var endPointResult = editor.GetPoint($"{Environment.NewLine}{Res_Strings.ed_ChooseEndPoint}");
						if (endPointResult.Status != PromptStatus.OK) return;
						var p1 = endPointResult.Value;
						var index1 = GetClosestVertexIndex(p1.TransformBy(editor.CurrentUserCoordinateSystem));
						if (index0 == index1)
						{
							MessageBox.Show(Res_Strings.ap_PointsCoincide);
							return;
						}
						else if (index1 > index0)
						{
							startVertex = index0; endVertex = index1; ascendingOrder = true;
						}
						else
						{
							// Picks made against the polyline's direction are normalised so
							// startVertex < endVertex, and ascendingOrder records the reversal for
							// pole numbering.
							startVertex = index1; endVertex = index0; ascendingOrder = false;
						}
					}
					else
					{
						return;
					}
				}
				catch (Exception ex)
				{
					// Shows the exception text in an alert and then goes on with the vertex
					// indices set so far.
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
				}
				finally
				{
					// Removing with a new delegate works because delegates compare equal by target
					// and method.
					editor.PointMonitor -= new PointMonitorEventHandler(MyInputMonitor);
				}

				// Split the segments by the specified distance
				if (variant.LimitSegmentLength)
				{
					double maxLength = cadUtils.ConvertMetersToUnits(variant.MaxSegmentLength);
					// Splitting inserts vertices inside the range, so endVertex moves; for
					// example, one 250-unit segment with a 100-unit limit gains two vertices, so
					// endVertex grows by 2.
					endVertex = AddVerticesToPolyline(selectObject.ObjectId, maxLength, startVertex, endVertex);
					// Turn angles are rebuilt because vertex indices changed; new vertices lie on
					// straight segments and get a turn of 0.
					rotationAngles = new double[pline.NumberOfVertices];
					for (int i = 1; i < pline.NumberOfVertices - 1; ++i)
					{
						var lineSegment1 = pline.GetLineSegment2dAt(i - 1);
						var lineSegment2 = pline.GetLineSegment2dAt(i);
						rotationAngles[i] = cadUtils.GetLineTurnAngle(lineSegment1, lineSegment2);
					}
				}

				// Adding points to the List
				var firstPoint = pline.GetLineSegmentAt(startVertex).StartPoint;
				// Route ends carry a null angle, which DrawPoles uses to recognise them and
				// requires on the first and last entries.
				pointsOnLine.Add(new PointOnLine { point = firstPoint, lineRotationAngle = null, IsVertex = true });
				for (int v = startVertex; v < endVertex; v++)
				{
					var line = pline.GetLineSegmentAt(v);
					// Each segment adds its start vertex, except the first, which was added above;
					// the far end is added by the next segment or after the loop.
					if (v > startVertex)
					{
						var pointOnVertex = line.StartPoint;
						pointsOnLine.Add(new PointOnLine { point = pointOnVertex, lineRotationAngle = rotationAngles[v], IsVertex = true });
					}

					double firstSpanPreferedInternalLength, secondSpanPreferedInternalLength;

					// A span next to the route start, a vertex turning beyond the angular
					// intermediate limit, or a near-straight vertex uses the anchor span; only a
					// moderate turn uses the angular intermediate span.
					if (v == startVertex || Math.Abs(rotationAngles[v]) > variant.MaxAngularIntermediateAngle || Math.Abs(rotationAngles[v]) <= variant.MaxIntermediateAngle)
					{
						firstSpanPreferedInternalLength = variant.MaxSpanAnc;
					}
					else
					{
						firstSpanPreferedInternalLength = variant.MaxSpanAngularInt;
					}

					// Same rule for the vertex at the far end of the segment; the end of the route
					// always counts as an anchor end.
					if (v + 1 == endVertex || Math.Abs(rotationAngles[v + 1]) > variant.MaxAngularIntermediateAngle || Math.Abs(rotationAngles[v + 1]) <= variant.MaxIntermediateAngle)
					{
						secondSpanPreferedInternalLength = variant.MaxSpanAnc;
					}
					else
					{
						secondSpanPreferedInternalLength = variant.MaxSpanAngularInt;
					}

					// Rounding to 8 decimals keeps the length comparisons and the BaryComb
					// parameter below from being thrown off by tiny floating-point residue.
					var segmentLength = Math.Round(line.Length, 8);
					firstSpanPreferedInternalLength = cadUtils.ConvertMetersToUnits(firstSpanPreferedInternalLength);
					secondSpanPreferedInternalLength = cadUtils.ConvertMetersToUnits(secondSpanPreferedInternalLength);
					var maxSpan = cadUtils.ConvertMetersToUnits(variant.MaxSpanInt);
					var spans = new List<double>();
					// A segment no longer than the shorter preferred end span gets no intermediate
					// points at all.
					if (segmentLength > Math.Min(firstSpanPreferedInternalLength, secondSpanPreferedInternalLength))
					{
						// Length left for middle spans after both preferred end spans; zero or
						// negative means the two end spans alone cover the segment.
						var secondLength = segmentLength - (firstSpanPreferedInternalLength + secondSpanPreferedInternalLength);
						if (secondLength <= 0)
						{
							// The segment is split in two; for example, with length 100, end spans
							// 60 and 70 both exceed 50, so 50/50 is used; with 40 and 70 the split
							// is 40/60.
							var halfLength = segmentLength / 2.0;
							double firstLength = 0;
							if (firstSpanPreferedInternalLength > halfLength && secondSpanPreferedInternalLength > halfLength)
							{
								firstLength = halfLength;
							}
							else if (firstSpanPreferedInternalLength <= halfLength)
							{
								firstLength = firstSpanPreferedInternalLength;
							}
							else
							{
								firstLength = segmentLength - secondSpanPreferedInternalLength;
							}
							var firstVertexDistance = segmentLength - firstLength;
							spans.Add(firstLength); spans.Add(firstVertexDistance);
						}
						else if (GetLimitedSpan(secondLength, maxSpan) >= Math.Max(firstSpanPreferedInternalLength, secondSpanPreferedInternalLength))
						{
							// The middle spans are capped by the intermediate maximum and the
							// preferred spans are placed at each end; this branch is chosen only
							// when an even middle span is at least as long as the longer end span.
							spans = CalcSpans(secondLength, maxSpan, variant.PrefereIntegerSpans);
							spans.Insert(0, firstSpanPreferedInternalLength);
							spans.Insert(spans.Count, secondSpanPreferedInternalLength);
						}
						else if (firstSpanPreferedInternalLength >= secondSpanPreferedInternalLength)
						{
							// The first end span's length joins the middle section, which is then
							// evenly divided with that span as the cap, and the second span is
							// kept at the far end if the even pieces are not shorter than it.
							if (GetLimitedSpan(secondLength + firstSpanPreferedInternalLength, firstSpanPreferedInternalLength) >= secondSpanPreferedInternalLength)
							{
								spans = CalcSpans(secondLength + firstSpanPreferedInternalLength, firstSpanPreferedInternalLength, variant.PrefereIntegerSpans);
								spans.Insert(spans.Count, secondSpanPreferedInternalLength);
							}
							else
							{
								// Falls back to dividing the whole segment evenly with the shorter
								// end span as the cap.
								spans = CalcSpans(segmentLength, secondSpanPreferedInternalLength, variant.PrefereIntegerSpans);
							}
						}
						else
						{
							// Mirror of the branch above, with the second end span absorbed into
							// the middle section and the first kept at the start.
							if (GetLimitedSpan(secondLength + secondSpanPreferedInternalLength, secondSpanPreferedInternalLength) >= firstSpanPreferedInternalLength)
							{
								spans = CalcSpans(secondLength + secondSpanPreferedInternalLength, secondSpanPreferedInternalLength, variant.PrefereIntegerSpans);
								spans.Insert(0, firstSpanPreferedInternalLength);
							}
							else
							{
								spans = CalcSpans(segmentLength, firstSpanPreferedInternalLength, variant.PrefereIntegerSpans);
							}
						}

						double currentLength = 0;
						// The last span ends on the segment's end vertex, which is added
						// separately, so only the first Count-1 boundaries become points; each
						// point sits at the fraction (cumulative length)/segmentLength along the
						// line.
						for (int i = 0; i < spans.Count - 1; i++)
						{
							var point = line.BaryComb((spans[i] + currentLength) / segmentLength);
							pointsOnLine.Add(new PointOnLine { point = point, lineRotationAngle = 0, IsVertex = false });
							currentLength += spans[i];
						}
					}
				}

				// End of the last segment in the range, which is the vertex at endVertex.
				var lastPoint = pline.GetLineSegmentAt(endVertex - 1).EndPoint;
				pointsOnLine.Add(new PointOnLine { point = lastPoint, lineRotationAngle = null, IsVertex = true });

				// Poles and dimensions are written in nested transactions; the outer commit below
				// keeps them together with the polyline edits.
				DrawPoles(pointsOnLine, ascendingOrder, variant);

				if (variant.DrawDimensions)
				{
					DrawDimensions(pointsOnLine, variant.DimLineDistance);
				}
				transaction.Commit();
			}

		}

		/// <summary>
		/// Splits each segment from startVertex up to endVertex that is longer than maxLength into
		/// equal pieces of at most maxLength, and returns the shifted end index. It uses its own
		/// transaction, nested inside the caller's when called from AutomaticPlacementOfPoles.
		/// </summary>
		public int AddVerticesToPolyline(ObjectId id, double maxLength, int startVertex, int endVertex)
		{
			var cadDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			int verticesCount = endVertex;
			using (Transaction transaction = cadDocument.Database.TransactionManager.StartTransaction())
			{
				var pline = transaction.GetObject(id, OpenMode.ForRead, false, true) as Polyline;

				// The bound grows as vertices are inserted, so the segments that were pushed to
				// the right are still visited.
				for (int i = startVertex; i < verticesCount; )
				{
					var lineSegment = pline.GetLineSegmentAt(i);
					if (lineSegment.Length <= maxLength)
					{
						++i; continue;
					};
					// For example, a length of 250 with a maximum of 100 gives 3 pieces of 83.33
					// and 2 interior points.
					int numberOfPartitions = (int)Math.Ceiling(lineSegment.Length / maxLength);
					double pieceLength = lineSegment.Length / numberOfPartitions;
					var listOfPoints = new List<Point3d>();
					for (int j = 1; j < numberOfPartitions; j++)
					{
						listOfPoints.Add(lineSegment.BaryComb(pieceLength * j / lineSegment.Length));
					}
					pline.UpgradeOpen();
					foreach (var point in listOfPoints)
					{
						// Each point is inserted right after the current vertex and i moves onto
						// it, so the points go in order; the last piece is then seen as short and
						// skipped by the length check.
						pline.AddVertexAt(i + 1, new Point2d(point.X, point.Y), 0, pline.GetStartWidthAt(i), pline.GetEndWidthAt(i));
						++verticesCount; ++i;
					}
				}

				transaction.Commit();
			};
			return verticesCount;
		}


		/// <summary>
		/// Returns the length of each piece when distance is cut into the fewest equal pieces not
		/// longer than maxSpan; for example, 250 with 100 gives 3 pieces of 83.33.
		/// </summary>
		private double GetLimitedSpan(double distance, double maxSpan)
		{
			if (distance <= 0 || maxSpan <= 0) throw new ArgumentException("All parameters must be positive");
			if (distance <= maxSpan) return distance;
			var requiredNofSpans = Math.Ceiling(distance / maxSpan);
			return distance / requiredNofSpans;
		}

		/// <summary>
		/// Splits segmentLength into the fewest spans not longer than maxSpan. Without integer
		/// preference the spans are equal; with it, whole-number lengths are used and any
		/// fractional part goes into one span.
		/// </summary>
		private List<double> CalcSpans(double segmentLength, double maxSpan, bool prefereIntegerSpans)
		{
			var result = new List<double>();
			// For example, 250.5 with a maximum of 100 gives 3 spans, with an equal length of
			// 83.5.
			var noOfSpans = Math.Ceiling(segmentLength / maxSpan);
			var maxSpanByNoOfSpans = (segmentLength) / (noOfSpans);

			if (!prefereIntegerSpans)
			{
				for (int i = 0; i < noOfSpans; ++i) result.Add(maxSpanByNoOfSpans);
				return result;
			}
			// The example gives 83 and 84, the two whole numbers around the equal length.
			var minLenth = Math.Floor(maxSpanByNoOfSpans);
			var maxLength = Math.Ceiling(maxSpanByNoOfSpans);
			// One span takes the fractional part: 83 + 0.5 = 83.5.
			var lastLength = minLenth + (segmentLength - Math.Truncate(segmentLength));
			// Count of ceiling-length spans: floor(250.5 - 83*3) = 1; the result is [84, 83.5,
			// 83], which sums to 250.5. For 250 the result is [84, 83, 83].
			var maxLengthNo = Math.Floor(segmentLength - minLenth * noOfSpans);

			double lastLengthNo = 0;
			if (segmentLength - Math.Truncate(segmentLength) == 0)
			{
				lastLengthNo = 0;
			}
			else
			{
				lastLengthNo = 1;
			}
			// The remaining spans take the floor length, so the total count stays noOfSpans.
			var minLengthNo = noOfSpans - maxLengthNo - lastLengthNo;
			for (int i = 0; i < maxLengthNo; ++i)
				result.Add(maxLength);
			if (lastLengthNo > 0)
				result.Add(lastLength);
			for ( int i = 0; i < minLengthNo; ++i )
				result.Add(minLenth);
			return result;
		}

		/// <summary>
		/// Adds one aligned dimension between each pair of consecutive points in the current space,
		/// with the dimension line offset by dimLineDistance.
		/// </summary>
		private void DrawDimensions(List<PointOnLine> points, double dimLineDistance)
		{
			var cadDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			var database = cadDocument.Database;

			// The document is locked for the write to the current space, and the work is committed
			// in a separate transaction.
			using (cadDocument.LockDocument())
			{
				using (var transaction = cadDocument.Database.TransactionManager.StartTransaction())
				{
					var blockTableRecord = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
					for (int i = 0; i < points.Count - 1; i++)
					{
						var dimension = new AlignedDimension();
						dimension.SetDatabaseDefaults();
						dimension.XLine1Point = points[i].point;
						dimension.XLine2Point = points[i + 1].point;
						dimension.DimLinePoint = cadUtils.GetDimLinePoint(points[i].point, points[i + 1].point, dimLineDistance);
						dimension.DimensionStyle = database.Dimstyle;
						dimension.Layer = cadUtils.MakeLayerForAnnotations();
						blockTableRecord.AppendEntity(dimension);
						transaction.AddNewlyCreatedDBObject(dimension, true);
					}
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Inserts a pole block at each point in the list, choosing the pole type from the point's
		/// turn angle and numbering the poles in the direction the user picked.
		/// </summary>
		private void DrawPoles(List<PointOnLine> points, bool ascendingOrder, PlacementVariant placement)
		{
			var pole = points[0];
			// The assignment inside the condition checks the last point only when the first point
			// passes.
			if (pole.lineRotationAngle != null || (pole = points.Last()).lineRotationAngle != null)
				throw new ArgumentException("The first and the last points must have lineRotationAngle = null");

			int poleNo;
			bool startPole, endPole;
			if (ascendingOrder)
			{
				poleNo = placement.Number;
				startPole = placement.PlaceStartPole;
				endPole = placement.PlaceEndPole;
			}
			else
			{
				// For a reversed pick, numbering counts down from the highest number so the user's
				// start point still gets placement.Number. Start and end settings swap because the
				// list runs from the user's end point; each end without a pole lowers the top
				// number by one.
				poleNo = placement.Number + points.Count - 1;
				startPole = placement.PlaceEndPole;
				endPole = placement.PlaceStartPole;
				if (startPole == false) poleNo -= 1;
				if (endPole == false) poleNo -= 1;
			}
				
			// Creating Structure objects
			var anchorPole = CreatePole(placement.AnchorPole);
			// Each pole type is created once, and the same instance is renamed, renumbered and
			// saved for every point of that type.
			var angularAnchorPole = CreatePole(placement.AngularAnchorPole);
			var angularIntermediatePole = CreatePole(placement.AngularIntermediatePole);
			var deadEndPole = placement.DeadEndIsEnabled ? CreatePole(placement.DeadEndPole) : null;
			var intermediatePole = CreatePole(placement.IntermediatePole);

			// Start inserting 
			for (int i = 0; i < points.Count(); i++)
			{
				// A point that gets no structure, such as a route end without a pole or with
				// dead-end poles disabled, receives no block and uses no number.
				StructureCadModel structure = null;
				double rotation = 0;
				if (points[i].lineRotationAngle == null)
				{
					// A dead-end pole at the start faces along the first span.
					if (i == 0 && startPole)
					{
						structure = deadEndPole;
						rotation = GetAngleInRadians(points[i].point, points[i + 1].point);
					}
					// A dead-end pole at the end faces back along the last span, so it is rotated
					// by π.
					if (i == points.Count() - 1 && endPole)
					{
						structure = deadEndPole;
						rotation = GetAngleInRadians(points[i - 1].point, points[i].point) - Math.PI;
					}
				}
				else
				{
					// Intermediate points carry an angle of 0 and fall here; a vertex within the
					// straight limit, after rounding, becomes an anchor only when
					// VertexIsAnchorPole is set.
					if (Math.Round(Math.Abs(points[i].lineRotationAngle.Value)) <= placement.MaxIntermediateAngle)
					{
						if (points[i].IsVertex && placement.VertexIsAnchorPole)
						{
							structure = anchorPole;
						}
						else
						{
							structure = intermediatePole;
						}
					}
					else
					{
						// Turns above the angular anchor limit still get an angular anchor pole;
						// the user was warned about them earlier.
						if (Math.Abs(points[i].lineRotationAngle.Value) <= placement.MaxAngularIntermediateAngle)
						{
							structure = angularIntermediatePole;
							rotation = GetAngularIntermediatePoleSymbolRotation(points[i].point, points[i + 1].point, points[i].lineRotationAngle.Value);
						}
						else if (Math.Abs(points[i].lineRotationAngle.Value) <= placement.MaxAngularAnchorAngle)
						{
							structure = angularAnchorPole;
							rotation = GetAngularAnchorPoleSymbolRotation(points[i].point, points[i + 1].point, points[i].lineRotationAngle.Value);
						}
						else
						{
							structure = angularAnchorPole;
							rotation = GetAngularAnchorPoleSymbolRotation(points[i].point, points[i + 1].point, points[i].lineRotationAngle.Value);
						}
					}
				}

				if (structure != null)
				{
					// Keeps only the text before the first underscore of the name.
					structure.Name = structure.Name.Split('_').First().Trim();
					structure.Number = placement.Prefix + poleNo.ToString() + placement.Postfix;
					// Only a non-empty handle from the insert is stored, and only then is the
					// structure saved to the drawing.
					var handle = cadUtils.InsertBlockRefepence(structure.BlockName, points[i].point, rotation);
					if (!string.IsNullOrEmpty(handle))
					{
						structure.Handle = handle;
						cadUtils.SaveDwgObjectToDwg(structure);
					}
					if (ascendingOrder) poleNo++; else poleNo--;
				}
			}
		}

		/// <summary>
		/// For a positive turn the symbol is rotated a quarter turn from the outgoing segment's
		/// direction; otherwise it follows that direction.
		/// </summary>
		private double GetAngularAnchorPoleSymbolRotation(Point3d p0, Point3d p1, double lineRotationAngle)
		{
			if (lineRotationAngle > 0)
				return GetAngleInRadians(p0, p1) + Math.PI / 2;
			else
				return GetAngleInRadians(p0, p1);
		}
		/// <summary>
		/// Turns the symbol away from the outgoing direction by half the inner angle between the
		/// two segments, toward the side given by the turn's sign.
		/// </summary>
		private double GetAngularIntermediatePoleSymbolRotation(Point3d p0, Point3d p1, double lineRotationAngle)
		{
			// The turn is in degrees; for example, a 30° turn leaves an inner angle of 150°, so
			// delta is 75° in radians.
			var delta = Converter.DegreeToRadian((180 - Math.Abs(lineRotationAngle)) / 2);
			double lineRotation = GetAngleInRadians(p0, p1);
			if (lineRotationAngle > 0)
				return lineRotation + delta;
			else
				return lineRotation - delta;
		}
		/// <summary>
		/// Builds a pole model from the user database, through the mapper, or from the factory, as
		/// the selection says.
		/// </summary>
		private StructureCadModel CreatePole(SelectedPole pole)
		{
			StructureCadModel structureCad;
			if (pole.TakenFromUserDB)
			{
				var userBdPole = userDbStructureRepository.Get(pole.Name);
				structureCad = mapper.Map<StructureCadModel>(userBdPole);
			}
			else
			{
				structureCad = structureFactory.GetStructureCadModel(pole.Name);
			}
			return structureCad;
		}
		/// <summary>
		/// Returns the direction from p0 to p1 in the XY plane, in the range (-π, π], ignoring Z.
		/// </summary>
		public double GetAngleInRadians(Point3d p0, Point3d p1)
		{
			Point2d point = new Point2d(p0.X, p0.Y); //New Point
			Vector2d vector = point.GetVectorTo(new Point2d(p1.X, p1.Y));
			Vector2d xAxis = new Vector2d(1, 0);

			// GetAngleTo gives an unsigned angle from 0 to π, so the sign is taken from the Y
			// component below.
			double angle = xAxis.GetAngleTo(vector);

			if (vector.Y < 0)
			{
				return -angle;
			}
			return angle;
		}

		/// <summary>
		/// Point-monitor handler that draws a magenta cross at the polyline vertex nearest the
		/// cursor while the user picks points.
		/// </summary>
		public void MyInputMonitor(object sender, PointMonitorEventArgs e)
		{
			if (e.Context == null) { return; }
			if (!(e.Context.PointComputed)) { return; }

			var closestVertexIndex = GetClosestVertexIndex(e.Context.RawPoint);

			// Converts a 15-pixel arm length into drawing units from the viewport's pixel density,
			// so the cross keeps its screen size when zooming.
			var vsize = e.Context.DrawContext.Viewport.GetNumPixelsInUnitSquare(new Point3d(0, 0, 0));
			var xArm = 15 / vsize.X;
			var yArm = 15 / vsize.Y;

			// The index comes from the vertices array, so that field must be filled before this
			// handler is subscribed.
			Point3d closestVertex = vertices[closestVertexIndex];

			Line verticalLine = new Line(new Point3d(closestVertex.X, closestVertex.Y + yArm, closestVertex.Z), new Point3d(closestVertex.X, closestVertex.Y - yArm, closestVertex.Z));

			Line horizontalLine = new Line(new Point3d(closestVertex.X - xArm, closestVertex.Y, closestVertex.Z), new Point3d(closestVertex.X + xArm, closestVertex.Y, closestVertex.Z));


			var col = Color.FromColor(System.Drawing.Color.Magenta);
			verticalLine.Color = col;
			horizontalLine.Color = col;

			// The lines are only drawn as temporary graphics, never added to the database, so they
			// are disposed right after drawing.
			e.Context.DrawContext.Geometry.Draw(verticalLine);
			e.Context.DrawContext.Geometry.Draw(horizontalLine);
			verticalLine.Dispose();
			horizontalLine.Dispose();
		}

		/// <summary>
		/// Find nearest vertex
		/// </summary>
		/// <param name="point">Closest point to vertex</param>
		/// <returns>Vertex index</returns>
		public int GetClosestVertexIndex(Point3d point)
		{
			// Measures the distance from the point to each vertex in the snapshot, using pline
			// only for the count.
			double[] lengths = new double[pline.NumberOfVertices];
			for (int i = 0; i < pline.NumberOfVertices; i++)
			{
				var line = new Line(point, vertices[i]);
				lengths[i] = line.Length;
			}

			var min = lengths[0];

			foreach (double v in lengths)
			{
				if (v < min)
				{
					min = v;
				}
			}

			// IndexOf returns the first match, so on equal distances the lowest vertex index wins.
			return Array.IndexOf(lengths, min);
		}

		/// <summary>
		/// One pole position: lineRotationAngle is null at the two route ends, 0 at intermediate
		/// points, and the turn angle in degrees at polyline vertices.
		/// </summary>
		private struct PointOnLine
		{
			public Point3d point;
			public double? lineRotationAngle;
			public bool IsVertex;
		}
	}

	/// <summary>
	/// Store point and alignement info for text
	/// attributes
	/// </summary>
	internal class AttInfo
	{
		/// <summary>
		/// Plain stored values with no checks; the constructor sets all three.
		/// </summary>
		public Point3d Position
		{
			get { return _pos; }
			set { _pos = value; }
		}
		public Point3d Alignment
		{
			get { return _aln; }
			set { _aln = value; }
		}
		public bool IsAligned
		{
			get { return _aligned; }
			set { _aligned = value; }
		}

		public AttInfo(
			Point3d pos, Point3d aln, bool aligned)
		{
			_pos = pos;
			_aln = aln;
			_aligned = aligned;
		}

		private Point3d _pos;
		private Point3d _aln;
		private bool _aligned;
	}
}
