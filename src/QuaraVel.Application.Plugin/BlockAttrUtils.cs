/*
 * Reads and writes attribute text and a dynamic underline parameter on block references in the
 * active drawing. Each public method locks the active document, opens its own transaction, walks
 * the block reference's attribute collection and matches attributes by tag. Writes commit; reads
 * return from inside the transaction without committing. SetUnderlineParemeter chains two
 * transactions: it first measures the MText width of the SL_NAME attribute, and only for a
 * positive width does it set the SL_UNDERLINE distance parameter from it. SetAttributes addresses
 * the block by a hex handle string through Converter.ToObjectId; the others take an ObjectId.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;

namespace QuaraVel.Application.Plugin
{
    public static class BlockAttrUtils
    {
        /// <summary>
        /// Writes number into each attribute tagged SL_NUM and name into each attribute tagged
        /// SL_NAME. Tags are compared case-sensitively, and attributes with other tags keep their
        /// text. A null or empty handle throws before the document is touched.
        /// </summary>
        public static void SetAttributes(string handle, string name, string number)
        {
            if (string.IsNullOrEmpty(handle))
            {
                throw new ArgumentNullException("Handle is empty");
            }

            // The document is locked before the transaction starts so that database writes are
            // allowed outside a command; the lock is released only after the transaction is
            // disposed.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    ObjectId id = Converter.ToObjectId(handle);
                    // The block reference itself is only read, while each attribute is opened for
                    // write on its own. The cast throws if the handle resolves to something other
                    // than a block reference. forceOpenOnLockedLayer lets blocks on locked layers
                    // be edited too.
                    BlockReference objBlockRef = (BlockReference)acTrans.GetObject(
                        id,
                        OpenMode.ForRead,
                        false,
                        forceOpenOnLockedLayer: true);

                    foreach (ObjectId attId in objBlockRef.AttributeCollection)
                    {
                        AttributeReference objAtt = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForWrite, false, forceOpenOnLockedLayer: true);
                        if (objAtt.Tag == "SL_NUM")
                        {
                            objAtt.TextString = number;
                        }
                        if (objAtt.Tag == "SL_NAME")
                        {
                            if (objAtt.IsMTextAttribute)
                            {
                                // Multiline attributes keep their text in an MText object. The
                                // edited MText is assigned back through MTextAttribute so the
                                // change reaches the attribute. Environment.NewLine is replaced by
                                // \P, the MText paragraph break, so on Windows "A\r\nB" is stored
                                // as "A\PB".
                                MText mText = objAtt.MTextAttribute;
                                mText.Contents = name.Replace(Environment.NewLine, @"\P");
                                objAtt.MTextAttribute = mText;
                            }
                            else
                            {
                                objAtt.TextString = name;
                            }
                        }
                    }
                    // Nothing is written to the drawing until this commit; an exception earlier in
                    // the loop disposes the transaction and discards every change.
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Sets text on each attribute whose tag equals attributeName exactly, case-sensitively. If
        /// no tag matches, the transaction still commits with no change. A non-block object makes
        /// the cast throw.
        /// </summary>
        public static void SetAttributeValue(ObjectId objectId, string attributeName, string text)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockReference objBlockRef = (BlockReference)acTrans.GetObject(
                        objectId,
                        OpenMode.ForRead,
                        false,
                        forceOpenOnLockedLayer: true);
                    foreach (ObjectId attId in objBlockRef.AttributeCollection)
                    {
                        AttributeReference objAtt = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForWrite, false, forceOpenOnLockedLayer: true);
                        if (objAtt.Tag == attributeName)
                        {
                            objAtt.TextString = text;
                        }
                    }
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Returns the text of the first attribute whose upper-cased tag equals attributeName, so
        /// attributeName must be given in upper case. For example, "SL_NUM" matches the tags
        /// "SL_NUM" and "sl_Num", while "sl_num" matches nothing. Returns null for a non-block
        /// object or when no tag matches.
        /// </summary>
        public static string GetAttributeValue(ObjectId objectId, string attributeName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockReference objBlockRef = acTrans.GetObject(objectId, OpenMode.ForRead) as BlockReference;
                    if (objBlockRef == null)
                    {
                        return null;
                    }
                    foreach (ObjectId attId in objBlockRef.AttributeCollection)
                    {
                        AttributeReference objAtt = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForRead);
                        if (objAtt.Tag.ToUpper() == attributeName)
                        {
                            return objAtt.TextString;
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Sizes the underline to the measured width of the SL_NAME MText attribute. Nothing
        /// changes when that attribute is missing, is single-line, or has zero width.
        /// </summary>
        public static void SetUnderlineParemeter(ObjectId objectId, double scaleFactor)
        {
            double? lineLength = GetNameAttributeWidth(objectId);
            if (lineLength != null && lineLength.Value > 0)
            {
                SetUnderlineParemeter(objectId, lineLength.Value, scaleFactor);
            }
        }

        /// <summary>
        /// Sets the first writable distance parameter named SL_UNDERLINE (compared
        /// case-insensitively) to length plus a margin of 0.3 scaled by scaleFactor. For example,
        /// length 40 with scaleFactor 2 gives 40.6. Non-block and non-dynamic references return
        /// before the commit.
        /// </summary>
        private static void SetUnderlineParemeter(ObjectId objectId, double length, double scaleFactor)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockReference objBlockRef = acTrans.GetObject(objectId, OpenMode.ForRead) as BlockReference;
                    if (objBlockRef == null || !objBlockRef.IsDynamicBlock)
                    {
                        return;
                    }
                    foreach (DynamicBlockReferenceProperty property in objBlockRef.DynamicBlockReferencePropertyCollection)
                    {
                        if (property.PropertyName.ToUpper() == "SL_UNDERLINE" && !property.ReadOnly
                            && (property.UnitsType == DynamicBlockReferencePropertyUnitsType.Distance))
                        {
                            // The reference was opened for read, and UpgradeOpen is needed before
                            // a dynamic property value can be changed. The break stops at the
                            // first matching parameter.
                            objBlockRef.UpgradeOpen();
                            property.Value = (length + 0.3 * scaleFactor);
                            break;
                        }
                    }
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the ActualWidth, the rendered width, of the first SL_NAME attribute that is
        /// multiline. Returns null for a non-block object or when no such attribute exists. The tag
        /// compare here is case-sensitive.
        /// </summary>
        private static double? GetNameAttributeWidth(ObjectId objectId)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                using (Transaction acTrans = doc.Database.TransactionManager.StartTransaction())
                {
                    BlockReference objBlockRef = acTrans.GetObject(objectId, OpenMode.ForRead) as BlockReference;
                    if (objBlockRef == null)
                    {
                        return null;
                    }

                    foreach (ObjectId attId in objBlockRef.AttributeCollection)
                    {
                        AttributeReference objAtt = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForRead);
                        if (objAtt.Tag == "SL_NAME" && objAtt.IsMTextAttribute)
                        {
                            return objAtt.MTextAttribute.ActualWidth;
                        }
                    }
                    return null;
                }
            }
        }
    }
}
