/*
 * Tests whether two doubles are equal within a tolerance scaled to their magnitudes.
 */
#pragma warning disable 1591
using System;

internal static class DoubleComparer {
         public static readonly double Tolerance;
         public static bool AreNearlyEqual(double first,double second) {
                  // Otherwise the margin is (|a|+|b|+10)·2^-52, so 1 against 1+1e-15 gives about
                  // 2.7e-15 and counts as equal.
                  if (first==second) {
                  return true;
                  } var margin=(Math.Abs(first)+Math.Abs(second)+10)*2.220446049250313e-16;var difference=first-second;return -margin<difference && margin>difference;
         }
}
#pragma warning restore 1591
