/*
 * Previews a chain of aligned dimensions between consecutive given points and returns the point
 * the user picks. Every dimension places its dimension line through the cursor. DragMe stores the
 * points and runs the drag, Sampler tracks the cursor, and WorldDraw builds the temporary
 * dimensions.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using QuaraVel.Resources;
using System.Collections.Generic;

namespace QuaraVel.Application.Plugin
{
  public class MultiDimJig : DrawJig
  {
    private Point3d point; // Текущая точка 
    private List<Point3d> points;

    public PromptResult DragMe(List<Point3d> points, out Point3d pickedPoint)
    {
      this.points = points;
      PromptResult drags = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(this);
      pickedPoint = point;
      return drags;
    }

    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
      JigPromptPointOptions opt = new JigPromptPointOptions
      {
        UserInputControls =
          UserInputControls.NullResponseAccepted |
          UserInputControls.Accept3dCoordinates,
        Message = Res_Strings.ed_SelectAPoint
      };

      PromptPointResult res = prompts.AcquirePoint(opt);
      Point3d point1 = res.Value;
      // The point is stored before the status check, so pickedPoint holds the last sampled value
      // even when the result is not OK.
      if (point1 == point)
        return SamplerStatus.NoChange;
      point = point1;
      if (res.Status == PromptStatus.OK)
      {
        return SamplerStatus.OK;
      }
      else return SamplerStatus.Cancel;
    }

    protected override bool WorldDraw(WorldDraw draw)
    {
      // n points give n-1 dimensions, and fewer than two points give none. Each dimension is
      // disposed after drawing and never enters the database.
      for (int i = 0; i < points.Count - 1; i++)
      {
        using (AlignedDimension dimension = new AlignedDimension())
        {
          dimension.SetDatabaseDefaults();
          dimension.XLine1Point = points[i];
          dimension.XLine2Point = points[i + 1];
          dimension.DimLinePoint = point;
          dimension.DimensionStyle = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Dimstyle;
          draw.Geometry.Draw(dimension);
        }
      }

      return true;
    }
  }
}
