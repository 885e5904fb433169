using System.Collections;
using System.Collections.Generic;

namespace LORVIVIO.Base
{
    /// <summary>
    /// Compares arrays, nested ones included, by their elements rather than by reference.
    /// </summary>
    public class StructuralEqualityComparer<T> : IEqualityComparer<T>
    {
        public static readonly StructuralEqualityComparer<T> Default = new StructuralEqualityComparer<T>();

        public bool Equals(T x, T y)
        {
            return StructuralComparisons.StructuralEqualityComparer.Equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return StructuralComparisons.StructuralEqualityComparer.GetHashCode(obj);
        }
    }
}
