using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using VecI = Telnobex.Common.DomainTypes.VecI;

namespace Telnobex.Geometry
{
    public static class DomainTypes
    {
        public readonly record struct Vec(double x, double y)
        {
            public static Vec operator +(Vec a, Vec b) => new Vec(a.x + b.x, a.y + b.y);
            public static Vec operator -(Vec a, Vec b) => new Vec(a.x - b.x, a.y - b.y);
            public static Vec operator *(Vec a, double k) => new Vec(a.x * k, a.y * k);
        }

        public static Vec vec(double x, double y) => new Vec(x, y);

        public static Vec toVec(VecI v) => new Vec(v.x, v.y);
    }

    public static class Vec
    {
        public static DomainTypes.Vec xy(double d) => new DomainTypes.Vec(d, d);

        public static DomainTypes.Vec map(FSharpFunc<double, double> f, DomainTypes.Vec v) => new DomainTypes.Vec(f.Invoke(v.x), f.Invoke(v.y));
    }

    /// <summary>
    /// A mesh is one polygon, its vertices in order.
    /// </summary>
    public static class Mesh
    {
        /// <summary>
        /// Even-odd rule: a ray from p to the right crosses the outline an odd number of times.
        /// </summary>
        public static bool contains(DomainTypes.Vec p, DomainTypes.Vec[] mesh)
        {
            var inside = false;
            foreach (var (a, b) in outline(mesh))
            {
                if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Each vertex with the next one, the last with the first.
        /// </summary>
        public static IEnumerable<Tuple<DomainTypes.Vec, DomainTypes.Vec>> outline(DomainTypes.Vec[] mesh) =>
            mesh.Select((v, i) => Tuple.Create(v, mesh[(i + 1) % mesh.Length]));

        public static DomainTypes.Vec[] mirrorY(DomainTypes.Vec[] mesh) => mesh.Select(v => new DomainTypes.Vec(v.x, -v.y)).ToArray();
    }

    public static class Segment
    {
        /// <summary>
        /// The two ends with the smaller point (by x, then y) first, so a shared edge is the same
        /// whichever way it was walked.
        /// </summary>
        public static Tuple<DomainTypes.Vec, DomainTypes.Vec> orient(DomainTypes.Vec a, DomainTypes.Vec b) =>
            a.x < b.x || (a.x == b.x && a.y <= b.y) ? Tuple.Create(a, b) : Tuple.Create(b, a);
    }
}
