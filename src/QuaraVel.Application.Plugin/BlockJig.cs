using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using QuaraVel.Resources;

namespace QuaraVel.Application.Plugin
{
    /// <summary>
    /// Drags a new block reference, already carrying the UCS transform, until the user picks its
    /// insertion point; its attribute references follow it through their definitions' positions.
    /// </summary>
    public class BlockJig : EntityJig
    {
        private readonly Transaction tr;
        private readonly Dictionary<ObjectId, AttInfo> attInfos = new Dictionary<ObjectId, AttInfo>();
        private Point3d position;

        public BlockJig(Matrix3d ucs, Transaction tr, BlockReference br, Dictionary<ObjectId, ObjectId> attMap)
            : base(br)
        {
            this.tr = tr;
            position = br.Position;
            // Definition points are in block coordinates; Update places them with the block
            // transform. Any justification but BaseLeft aligns the text on its alignment point.
            foreach (var pair in attMap)
            {
                var attDef = (AttributeDefinition)tr.GetObject(pair.Value, OpenMode.ForRead);
                attInfos.Add(pair.Key, new AttInfo(attDef.Position, attDef.AlignmentPoint, attDef.Justification != AttachmentPoint.BaseLeft));
            }
        }

        public PromptStatus Run()
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(this).Status;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var options = new JigPromptPointOptions
            {
                Message = Environment.NewLine + Res_Strings.ed_ChooseInsertPoint,
                UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByUCSDetect
            };
            PromptPointResult result = prompts.AcquirePoint(options);
            if (result.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            if (result.Value == position) return SamplerStatus.NoChange;
            position = result.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            var br = (BlockReference)Entity;
            br.Position = position;
            foreach (ObjectId id in br.AttributeCollection)
            {
                var attRef = (AttributeReference)tr.GetObject(id, OpenMode.ForWrite);
                if (!attInfos.TryGetValue(id, out AttInfo info)) continue;
                attRef.Position = info.Position.TransformBy(br.BlockTransform);
                if (info.IsAligned) attRef.AlignmentPoint = info.Alignment.TransformBy(br.BlockTransform);
            }
            return true;
        }
    }
}
