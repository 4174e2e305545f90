/*
 * Adds annotation commands to the AutoCAD plugin. One method places a multileader: the leader runs
 * from a given world point to a landing point the user picks, and it carries the given text. The
 * crossing command asks the user for two points and then a third. While the third point is picked,
 * a point monitor draws a live preview that snaps to the segment between the first two. The
 * command then measures the width and the offset, shows a dialog and, if the user confirms, draws
 * the crossing. The fields point1 and point2 must be set before the monitor is attached, because
 * the monitor reads them on every cursor move.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using QuaraVel.Core.Entities;
using QuaraVel.Application.UserInterface;
using QuaraVel.Resources;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin;

public partial class Commands
{
    private void DrawMLeader(Point3d point1WCS, String text)
    {
        var doc = AcadApplication.DocumentManager.MdiActiveDocument;
        var ed = doc.Editor;
        var db = doc.Database;
        // The leader is built entirely in UCS coordinates, so the world start point is converted
        // here and the whole entity is moved back to WCS once, before it is appended.
        var point1UCS = point1WCS.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());

        var pointResOpts = new PromptPointOptions(Environment.NewLine + Res_Strings.ed_SpecifyLandingLocation)
        {
            UseBasePoint = true,
            BasePoint = point1UCS
        };
        // If the user cancels this prompt, the method returns and nothing is created.
        var point2Res = ed.GetPoint(pointResOpts);
        if (point2Res.Status != PromptStatus.OK)
        {
            return;
        }
        var point2UCS = point2Res.Value;
        using (doc.LockDocument())
        {
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    var mLdr = new MLeader();
                    mLdr.SetDatabaseDefaults();
                    mLdr.ContentType = ContentType.MTextContent;
                    // Add the first leader line
                    var idx = mLdr.AddLeader();
                    var idx2 = mLdr.AddLeaderLine(idx);
                    mLdr.AddFirstVertex(idx2, point1UCS);
                    mLdr.AddLastVertex(idx2, point2UCS);

                    // Adjust dogleg direction regarding to relative position of the start point
                    double factor = 1;
                    // The dogleg points away from the start point. For start (5,0) and landing
                    // (2,3), the difference (-3,3) has an X component of -3, so the dogleg points
                    // along -X.
                    if ((point2UCS - point1UCS).DotProduct(Vector3d.XAxis) < 0)
                    {
                        factor = -1;
                    }
                    mLdr.SetDogleg(idx, Vector3d.XAxis.MultiplyBy(factor));

                    var mLdrStyle = tr.GetObject(db.MLeaderstyle, OpenMode.ForRead) as MLeaderStyle;
                    // The style's default MText is cloned so that the style itself stays
                    // unchanged. If the clone is not MText, the leader gets no text.
                    var mText = mLdrStyle!.DefaultMText.Clone() as MText;
                    if (mText != null)
                    {
                        mText.Contents = text;
                        // The text height is the leader's height scaled by the style's scale
                        // factor.
                        mText.TextHeight = mLdr.TextHeight * mLdrStyle.Scale;
                        mLdr.MText = mText;
                    }
                    mLdr.TransformBy(ed.CurrentUserCoordinateSystem);
                    mLdr.Layer = cadUtils.MakeLayerForAnnotations();
                    btr.AppendEntity(mLdr);
                    tr.AddNewlyCreatedDBObject(mLdr, true);
                    tr.Commit();
                }
                catch (System.Exception exception)
                {
                    // Aborting discards the new leader, so a failure leaves the drawing unchanged.
                    tr.Abort();
                    AcadApplication.ShowAlertDialog(exception.Message);
                }
            }
        }
    }

    [CommandMethod("ESMT_CROSSING")]
    public void CrossingCommand()
    {
        WrapMethod(Crossing);
    }

    private void Crossing()
    {
        var ed = AcadApplication.DocumentManager.MdiActiveDocument.Editor;
        var pPtRes = ed.GetPoint(Environment.NewLine + Res_Strings.ed_ChoosePoint1);
        if (pPtRes.Status != PromptStatus.OK)
        {
            return;
        }
        point1 = Converter.ToWCS(pPtRes.Value);
        var pPtOpts = new PromptPointOptions(Environment.NewLine + Res_Strings.ed_ChoosePoint2)
        {
            UseBasePoint = true,
            BasePoint = pPtRes.Value,
            UseDashedLine = true
        };
        pPtRes = ed.GetPoint(pPtOpts);
        if (pPtRes.Status != PromptStatus.OK)
        {
            return;
        }
        point2 = Converter.ToWCS(pPtRes.Value);
        try
        {
            // The monitor must be attached only after point1 and point2 are set. The finally block
            // detaches it on every path, including cancellation and errors.
            ed.PointMonitor += MyInputMonitor;
            pPtRes = ed.GetPoint(Environment.NewLine + Res_Strings.ed_ChooseCrossingPoint);
            if (pPtRes.Status != PromptStatus.OK)
            {
                return;
            }
            using var line = new Line(point1, point2);
            // Because extend is false, the pick is clamped to the segment. A pick past point2
            // yields point2, so the distance never exceeds the width.
            pointInBetween = line.GetClosestPointTo(Converter.ToWCS(pPtRes.Value), extend: false);
        }
        catch (System.Exception exception)
        {
            AcadApplication.ShowAlertDialog(exception.Message);
        }
        finally
        {
            ed.PointMonitor -= MyInputMonitor;
        }

        //calculations
        double factorToDWG;
        if (preferencesRepository.GetPreferences().UseDWGUnits)
        {
            // When DWG units are preferred, lengths are scaled by the factor UnitsConverter gives
            // between the drawing's insertion units and meters. Otherwise, raw drawing lengths are
            // used.
            factorToDWG = UnitsConverter
                .GetConversionFactor(
                    AcadApplication.DocumentManager.MdiActiveDocument.Database.Insunits,
                    UnitsValue.Meters);
        }
        else
        {
            factorToDWG = 1.0;
        }
        // The value is rounded to one decimal place. For example, a length of 12.345 with a factor
        // of 1 gives 12.3.
        var width = Math.Round(point1.DistanceTo(point2) * factorToDWG, 1);
        var distance = Math.Round(point1.DistanceTo(pointInBetween) * factorToDWG, 1);

        var vm = new CrossingViewModel(width, distance, pluginEnvironment.CrossingFilePath);

        var dialogResult = dialogService.ShowDialog(vm);
        // ShowDialog returns a nullable bool. Only an explicit true draws the crossing; false or
        // null does nothing.
        if (dialogResult is true)
        {
            DrawCrossing(vm.Crossing);
        }
    }

    private void MyInputMonitor(object sender, PointMonitorEventArgs e)
    {
        // A null context gives nothing to draw into, so the preview is skipped.
        if (e.Context == null)
        {
            return;
        }
        try
        {
            var line = new Line(point1, point2)
            {
                Color = Color.FromColor(System.Drawing.Color.Magenta)
            };
            e.Context.DrawContext.Geometry.Draw(line);

            var pixelSize = e.Context.DrawContext.Viewport.GetNumPixelsInUnitSquare(point1);
            // Dividing 10 by the pixels per unit gives 10 pixels in world units. At 50 pixels per
            // unit, each arm is 0.2 units long, so the cross stays 20 pixels wide at any zoom.
            var x = 10.0 / pixelSize.X;
            var y = 10.0 / pixelSize.Y;
            // The cross marks where the current cursor would land on the segment, matching the
            // clamping Crossing applies to the final pick.
            var cPt = line.GetClosestPointTo(e.Context.RawPoint, extend: false);
            var lineV = new Line(new Point3d(cPt.X, cPt.Y + y, cPt.Z), new Point3d(cPt.X, cPt.Y - y, cPt.Z));
            var lineH = new Line(new Point3d(cPt.X - x, cPt.Y, cPt.Z), new Point3d(cPt.X + x, cPt.Y, cPt.Z));
            e.Context.DrawContext.Geometry.Draw(lineV);
            e.Context.DrawContext.Geometry.Draw(lineH);
            // The temporary lines are only drawn transiently, never added to the database, so they
            // are disposed here.
            line.Dispose();
            lineV.Dispose();
            lineH.Dispose();
        }
        catch (System.Exception exception)
        {
            // Errors go to the command line instead of a dialog, so the point prompt continues.
            cadCommandLine.WriteMessage(Res_Strings.ed_Error + exception.Message);
        }
    }
}
