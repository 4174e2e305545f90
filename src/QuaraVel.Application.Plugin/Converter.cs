/*
 * Static conversions used by the other plugin helpers: between UCS and world coordinates, from hex
 * handle strings to object ids, and between degrees and radians.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace QuaraVel.Application.Plugin
{
    public static class Converter
    {
        /// <summary>
        /// Moves a point from the active editor's current UCS into world coordinates by applying
        /// the UCS matrix. Throws if no document is active.
        /// </summary>
        public static Point3d ToWCS(Point3d pointUCS)
        {
            Matrix3d curUCSMatrix = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            var pointWCS = pointUCS.TransformBy(curUCSMatrix);
            return pointWCS;
        }


        /// <summary>
        /// Parses the handle as hexadecimal, so "1A3" becomes 419, and looks it up in the active
        /// database without creating a new id. Text that is not hex makes Convert.ToInt64 throw a
        /// FormatException.
        /// </summary>
        public static ObjectId ToObjectId(string handle)
        {
            long intHandle = Convert.ToInt64(handle, 16);
            Handle hand = new Handle(intHandle);

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager?.MdiActiveDocument?.Database;

            if (db == null)
            {
                throw new NullReferenceException("MdiActiveDocument is NULL");
            }

            return db.GetObjectId(false, hand, 0);
        }

        /// <summary>
        /// For example, 90 degrees gives π/2, about 1.5708.
        /// </summary>
        public static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        public static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }
    }
}
