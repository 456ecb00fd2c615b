/*
 * Visits every index tuple of an array of any rank. ForEach builds an ArrayTraverse, calls the
 * action at its current position and advances with Step until no combination is left. Step counts
 * like an odometer, lowest dimension first. The file also holds a comparer that matches objects by
 * reference.
 */
using System;
using System.Collections.Generic;

namespace CombatOverhaul.System
{
    public static class ArrayExtensions
    {
        public static void ForEach(this Array array, Action<Array, int[]> action)
        {
            // Returns at once on an empty array, because otherwise the walker would call the
            // action at index zero of a dimension with no elements.
            if (array.LongLength == 0) return;
            ArrayTraverse walker = new ArrayTraverse(array);
            // Position is a single array that Step changes in place, so an action that keeps it
            // must copy it.
            do action(array, walker.Position);
            while (walker.Step());
        }
    }

    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                // For a 2x3 array the positions run [0,0], [1,0], [0,1], [1,1], [0,2], [1,2]; a
                // dimension at its maximum is reset and the carry passes to the next one.
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public class ReferenceEqualityComparer : EqualityComparer<Object>
    {
        public override bool Equals(object x, object y)
        {
            // Operator == on object compares references, so any Equals override on the objects is
            // ignored.
            return x == y;
        }
        public override int GetHashCode(object obj)
        {
            if (obj == null) return 0;
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, which keeps it
            // consistent with the reference-based Equals.
            return global::System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
