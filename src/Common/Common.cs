using System;
using Microsoft.FSharp.Collections;

/// <summary>
/// Constants shared by every module (Dummy.cs reads global::Common.Pi).
/// </summary>
public static class Common
{
    public const double Pi = Math.PI;
}

namespace Telnobex.Common
{
    public static class DomainTypes
    {
        /// <summary>
        /// Integer vector: a chunk position or a grid cell. Ordered by x, then y, so it keys FSharpMap.
        /// </summary>
        public readonly record struct VecI(int x, int y) : IComparable<VecI>, IComparable
        {
            public static VecI operator +(VecI a, VecI b) => new VecI(a.x + b.x, a.y + b.y);
            public static VecI operator -(VecI a, VecI b) => new VecI(a.x - b.x, a.y - b.y);
            public static VecI operator *(VecI a, int k) => new VecI(a.x * k, a.y * k);
            public int CompareTo(VecI other) => x != other.x ? x.CompareTo(other.x) : y.CompareTo(other.y);
            public int CompareTo(object other) => CompareTo((VecI)other);
        }

        /// <summary>
        /// Display settings handed to every Render call.
        /// </summary>
        public sealed class Settings
        {
        }

        public interface IRandom
        {
            /// <summary>
            /// A number in [0, 1).
            /// </summary>
            double Float();
        }

        /// <summary>
        /// The random source the program creates: the same seed gives the same numbers.
        /// </summary>
        public sealed class SeededRandom : IRandom
        {
            private readonly System.Random random;

            public SeededRandom(int seed)
            {
                random = new System.Random(seed);
            }

            public double Float() => random.NextDouble();
        }
    }

    public static class VecI
    {
        /// <summary>
        /// The four cells that share a side with v: right, left, below, above.
        /// </summary>
        public static FSharpList<DomainTypes.VecI> neighbors(DomainTypes.VecI v) =>
            ListModule.OfArray(new[] { v + new DomainTypes.VecI(1, 0), v - new DomainTypes.VecI(1, 0), v + new DomainTypes.VecI(0, 1), v - new DomainTypes.VecI(0, 1) });
    }
}
