using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Обёртка для типа данных XYZ.
    /// </summary>
    public class SimplePoint3D
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SimplePoint3D"/>.
        /// </summary>
        /// <param name="x">Координата X.</param>
        /// <param name="y">Координата Y.</param>
        /// <param name="z">Координата Z.</param>
        public SimplePoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Gets/sets for X.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets/sets for Y.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Gets/sets for Z.
        /// </summary>
        public double Z { get; set; }
    }

    /// <summary>
    ///  Обёртка для типа данных XY.
    /// </summary>
    public class SimplePoint2D
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SimplePoint2D"/>.
        /// </summary>
        /// <param name="x">Координата X.</param>
        /// <param name="y">Координата Y.</param>
        public SimplePoint2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets/sets for X.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets/sets for Y.
        /// </summary>
        public double Y { get; set; }
    }

    /// <summary>
    ///  Сравнитель объектов продуктов.
    /// </summary>
    public class StructureCadModelComparer : IEqualityComparer<StructureCadModel>
    {
        /// <summary>
        /// Производит сравнение продуктов.
        /// </summary>
        /// <param name="a">Первый продукт.</param>
        /// <param name="b">Второй продукт.</param>
        /// <returns></returns>
        public bool Equals(StructureCadModel a, StructureCadModel b)
        {
            // Two null models count as equal. A null and a non-null model are never equal.
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            // Header fields are compared first with the != operator, so string fields must match
            // exactly, including case. A difference here skips the costlier list checks.
            if (a.BlockName                != b.BlockName                ||
                a.ObjectType               != b.ObjectType               ||
                a.Name                     != b.Name                     ||
                a.DescriptionUserValue     != b.DescriptionUserValue     ||
                a.ProjectUserValue         != b.ProjectUserValue         ||
                a.DrawingUserValue         != b.DrawingUserValue         ||
                a.OverrideDescription      != b.OverrideDescription      ||
                a.OverrideProject          != b.OverrideProject          ||
                a.OverrideDrawing          != b.OverrideDrawing          ||
                a.SchemeSymbol             != b.SchemeSymbol)
            {
                return false;
            }

            // Equal counts are required before the index loops below, so they cannot read past the
            // end of b's lists.
            if (a.Parts.Count != b.Parts.Count || a.Works.Count != b.Works.Count)
            {
                return false;
            }

            // Sorting both lists by Id makes the result independent of the order items were added.
            // OrderBy is stable, so items sharing an Id keep their original relative order.
            var aSortedParts = a.Parts.OrderBy(n => n.Id).ToList();
            var bSortedParts = b.Parts.OrderBy(n => n.Id).ToList();

            for (int operation = 0; operation < aSortedParts.Count; operation++)
            {
                // Each pair is compared with the element's own Equals, so what counts as the same
                // part is decided by that type.
                if (!aSortedParts[operation].Equals(bSortedParts[operation]))
                {
                    return false;
                }
            }

            var aSortedWorks = a.Works.OrderBy(n => n.Id).ToList();
            var bSortedWorks = b.Works.OrderBy(n => n.Id).ToList();

            for (int operation = 0; operation < aSortedWorks.Count; operation++)
            {
                if (!aSortedWorks[operation].Equals(bSortedWorks[operation]))
                {
                    return false;
                }
            }

            return true;
        }

        #pragma warning disable 1591
        /// <summary>
        /// A constant hash stays consistent with the content-based Equals above. Hashed lookups
        /// such as Distinct then fall back to calling Equals for every candidate.
        /// </summary>
        public int GetHashCode(StructureCadModel point)
        {
            return 0;
        }
        #pragma warning disable 1591
    }
}
