/*
 * Lets the user draw a multiline interactively, with a live preview of the segment being placed.
 * Jig() creates an Mline from the database's current style and scale, then calls Editor.Drag with
 * MlineJig repeatedly. In each drag, Sampler stores the cursor point in lastVertex and Update
 * rebuilds the trailing vertex from it. Keyword replies change justification, scale or style on
 * both the entity and the database defaults before dragging resumes. Jig returns the finished
 * entity, not yet added to any database, or null on cancel or failure.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using QuaraVel.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Application.Plugin
{
  public class MlineJig : EntityJig
  {
    /// <summary>
    /// Counts the fixed vertices plus the one that follows the cursor. Jig raises it after each
    /// picked point, so Update can tell whether the last vertex is a preview to replace.
    /// </summary>
    public int curJigFactorIndex = 1;
    private Point3d lastVertex;

    public MlineJig(Mline ent) : base(ent)
    {
      // select the current drawing window as our AutoCAD editor
      Editor eA = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Matrix3d m = eA.CurrentUserCoordinateSystem;
      // Puts the new entity in the plane of the current UCS, so it lines up with the picked
      // points.
      Entity.TransformBy(m);
    }

    public Mline Entity
    {
      get { return base.Entity as Mline; }
    }

    protected override bool Update()
    {
      // While the index does not exceed the vertex count, the last vertex is the moving preview
      // and is removed before the new point is appended. On the first pass there are 0 vertices
      // and the index is 1, so one vertex is added and later passes replace it. After a pick, Jig
      // sets the index to 2 and appends a copy, and the next pass replaces that copy.
      if (curJigFactorIndex <= Entity.NumberOfVertices)
      {
        Entity.RemoveLastSegment(new Point3d());
      }

      Entity.AppendSegment(lastVertex);
      return true;
    }

    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
      JigPromptPointOptions options = new JigPromptPointOptions();
      options.UserInputControls =
          UserInputControls.GovernedByOrthoMode
          | UserInputControls.NullResponseAccepted
          | UserInputControls.Accept3dCoordinates
          | UserInputControls.AnyBlankTerminatesInput
          | UserInputControls.GovernedByUCSDetect;
      options.SetMessageAndKeywords(
          string.Format(Environment.NewLine + Res_Strings.ed_mline_Message, Res_Strings.ed_mline_Justification, Res_Strings.ed_mline_Scale, Res_Strings.Cancel), $"{Res_Strings.ed_mline_Justification} {Res_Strings.ed_mline_Scale} {Res_Strings.Cancel}"
      );

      // Get the current point
      PromptPointResult res = prompts.AcquirePoint(options);
      if (res.Status == PromptStatus.Cancel || res.Status == PromptStatus.Error)
      {
        return SamplerStatus.Cancel;
      }
      else
      {
        // Returning NoChange for an unmoved cursor skips a redundant Update and redraw.
        if (res.Value.Equals(lastVertex))
        {
          return SamplerStatus.NoChange;
        }
        else
        {
          lastVertex = res.Value;
          return SamplerStatus.OK;
        }
      }
    }

    public static Mline Jig()
    {
      MlineJig mlineJig = null;
      try
      {
        var id = new Mline();
        id.SetDatabaseDefaults();
        id.Normal = Vector3d.ZAxis;
        id.Style = HostApplicationServices.WorkingDatabase.CmlstyleID;
        id.Scale = HostApplicationServices.WorkingDatabase.Cmlscale;
        id.Justification = MlineJustification.Zero;

        mlineJig = new MlineJig(id);
        PromptResult res;
        // Each pass drags one segment. After a keyword, continue jumps to the loop test, and since
        // Keyword status passes that test, dragging resumes with the new setting.
        do
        {
          res = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(mlineJig);
          // set the properties based on keywords or defaults
          if (res.Status == PromptStatus.Keyword)
          {
            if (res.StringResult == Res_Strings.ed_mline_Justification)
            {
              Dictionary<string, MlineJustification> justification_dic = new Dictionary<string, MlineJustification>
              {
                [Res_Strings.ed_mline_Top] = MlineJustification.Top,
                [Res_Strings.ed_mline_Center] = MlineJustification.Zero,
                [Res_Strings.ed_mline_Bottom] = MlineJustification.Bottom
              };
              string res_str = PromptUtils.PromptKeywords(Res_Strings.ed_mline_Justification, justification_dic.Keys);
              if (justification_dic.ContainsKey(res_str))
              {
                var just = justification_dic[res_str];
                id.Justification = just;
                // Writing the database variable as well makes the chosen value the default for the
                // next multiline.
                HostApplicationServices.WorkingDatabase.Cmljust = (int)just;
              }
              continue;
            }
            else if (res.StringResult == Res_Strings.ed_mline_Scale)
            {
              var res_ = PromptUtils.PromptDouble(Res_Strings.ed_mline_Scale, id.Scale);
              if (res_ != null)
              {
                id.Scale = res_.Value;
                HostApplicationServices.WorkingDatabase.Cmlscale = res_.Value;
              }
              continue;
            }
            else if (res.StringResult == Res_Strings.ed_mline_Style)
            {
              // Only the first ten styles are offered as keywords.
              Dictionary<string, ObjectId> style_dic = GetAllStyles().Take(10).ToDictionary(n => n.Key, n => n.Value);
              string res_key = PromptUtils.PromptKeywords(Res_Strings.ed_mline_Style, style_dic.Keys);
              if (style_dic.ContainsKey(res_key))
              {
                var style = style_dic[res_key];
                id.Style = style;
                HostApplicationServices.WorkingDatabase.CmlstyleID = style;
              }
              continue;
            }
            else if (res.StringResult == Res_Strings.Cancel)
            {
              if (mlineJig != null && mlineJig.Entity != null)
              {
                mlineJig.Entity.Dispose();
              }
              return null;
            }
          }
          else if (res.Status != PromptStatus.Cancel && res.Status != PromptStatus.Error && res.Status != PromptStatus.None)
          {
            // A picked point is fixed by raising the index and appending a duplicate vertex, which
            // the next Update treats as the new preview.
            mlineJig.curJigFactorIndex += 1;
            mlineJig.Entity.AppendSegment(mlineJig.lastVertex);
          }
        }
        while (res.Status != PromptStatus.Cancel && res.Status != PromptStatus.Error && res.Status != PromptStatus.None);

        if (res.Status == PromptStatus.Cancel || res.Status == PromptStatus.Error)
        {
          if (mlineJig != null && mlineJig.Entity != null)
          {
            mlineJig.Entity.Dispose();
          }
          return null;
        }

        // Enter ends the loop with status None. The trailing vertex still belongs to the preview,
        // so it is dropped before the entity is returned.
        mlineJig.Entity.RemoveLastSegment(new Point3d());
        return mlineJig.Entity;
      }
      catch
      {
        // Any exception disposes the unfinished entity and yields null, the same result as a
        // cancel.
        mlineJig?.Entity?.Dispose();
        return null;
      }
    }

    /// <summary>
    /// Возвращает все стили мульти-линий и их имена, в связке - Имя, ID
    /// </summary>
    private static Dictionary<string, ObjectId> GetAllStyles()
    {
      // This is a read-only lookup, and the transaction is disposed without a commit. Keys are
      // style names, which Add requires to be distinct.
      Dictionary<string, ObjectId> styles = new Dictionary<string, ObjectId>();
      Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction trans = db.TransactionManager.StartTransaction())
      {
        foreach (var obj in (DBDictionary)trans.GetObject(db.MLStyleDictionaryId, OpenMode.ForRead, false))
        {
          DBDictionaryEntry dbDictionaryEntry = (DBDictionaryEntry)obj;
          MlineStyle mlstyle = (MlineStyle)trans.GetObject(dbDictionaryEntry.Value, OpenMode.ForRead, false);
          styles.Add(mlstyle.Name, mlstyle.Id);
        }
      }

      return styles;
    }
  }
}
