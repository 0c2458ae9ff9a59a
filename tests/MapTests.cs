/*
 * Tests for WorldMap: building a map from room outlines with a seeded random, the rules for where
 * a chunk may go, which points are floor, and which edges become walls. List, set and string
 * helpers are tested here too. Room builds outlines in chunk coordinates, and CornerMap feeds four
 * of them to fromMeshes so several tests can check one known layout.
 */
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Telnobex.Environment;
using Telnobex.Extensions;
using Xunit;
using static Telnobex.Geometry.DomainTypes;
using VecI = Telnobex.Common.DomainTypes.VecI;
using Chunk = Telnobex.Environment.DomainTypes.Chunk;

namespace Telnobex.Tests
{
    public class MapTests
    {
        /// <summary>
        /// A room inside [-0.8,0.8]² with a corridor to the middle of each open side (right,
        /// bottom, left, top), as the model files draw them.
        /// </summary>
        internal static Vec[] Room(bool right, bool bottom, bool left, bool top)
        {
            // The walk goes from (-0.8,-0.8) along the bottom, right, top and left sides. An open
            // side inserts four points that push a notch out to ±1 between ±0.4, so its corridor
            // ends on the chunk border.
            var points = new System.Collections.Generic.List<Vec> { vec(-0.8, -0.8) };
            if (bottom) points.AddRange(new[] { vec(-0.4, -0.8), vec(-0.4, -1), vec(0.4, -1), vec(0.4, -0.8) });
            points.Add(vec(0.8, -0.8));
            if (right) points.AddRange(new[] { vec(0.8, -0.4), vec(1, -0.4), vec(1, 0.4), vec(0.8, 0.4) });
            points.Add(vec(0.8, 0.8));
            if (top) points.AddRange(new[] { vec(0.4, 0.8), vec(0.4, 1), vec(-0.4, 1), vec(-0.4, 0.8) });
            points.Add(vec(-0.8, 0.8));
            if (left) points.AddRange(new[] { vec(-0.8, 0.4), vec(-1, 0.4), vec(-1, -0.4), vec(-0.8, -0.4) });
            return points.ToArray();
        }

        static readonly Vec[] Corner = Room(true, true, false, false);
        static readonly Vec[] LeftOnly = Room(false, false, true, false);
        static readonly Vec[] TopOnly = Room(false, false, false, true);

        /// <summary>
        /// Corner at (0,0), the left-opening room right of it, the top-opening room below it; a
        /// further right-opening room fits nowhere.
        /// </summary>
        static Environment.DomainTypes.WorldMap CornerMap(int seed) =>
            WorldMap.fromMeshes.Invoke(new Common.DomainTypes.SeededRandom(seed)).Invoke(true)
                .Invoke(ListModule.OfArray(new[] { Corner, Room(true, false, false, false), LeftOnly, TopOnly }));

        [Fact]
        public void MeshesArePlacedWhereTheyFitAndTheSameSeedGivesTheSameMap()
        {
            var map = CornerMap(1);
            // The keys are expected in sorted order; the right-only room fits nowhere, so only
            // three chunks exist.
            Assert.Equal(new[] { new VecI(0, 0), new VecI(0, 1), new VecI(1, 0) }, map.chunks.Keys.ToArray());
            Assert.Same(Corner, map.chunks[new VecI(0, 0)].mesh);
            Assert.Same(LeftOnly, map.chunks[new VecI(1, 0)].mesh);
            Assert.Same(TopOnly, map.chunks[new VecI(0, 1)].mesh);

            var open = Room(true, true, true, true);
            var model = ListModule.OfArray(Enumerable.Repeat(open, 6).ToArray());
            FSharpFunc<int, VecI[]> keys = FuncConvert.FromFunc<int, VecI[]>(seed =>
                WorldMap.fromMeshes.Invoke(new Common.DomainTypes.SeededRandom(seed)).Invoke(true).Invoke(model).chunks.Keys.ToArray());
            Assert.Equal(keys.Invoke(7), keys.Invoke(7));
            // Every side of the open room connects, so all six rooms are placed.
            Assert.Equal(6, keys.Invoke(7).Length);
        }

        [Fact]
        public void PlacementRules()
        {
            var corner = new Chunk(Corner);
            // connections follows the order of Room's arguments: right, bottom, left, top.
            Assert.Equal(System.Tuple.Create(true, true, false, false), corner.connections);
            var single = MapModule.OfList(ListModule.Singleton(System.Tuple.Create(new VecI(0, 0), corner)));
            // A lone corner offers the neighbours its open sides face: (1,0) to the right and
            // (0,1) below. The result is sorted so the check ignores the returned order.
            Assert.Equal(new[] { new VecI(0, 1), new VecI(1, 0) }, ChunkMap.openPositions(single).OrderBy(p => p).ToArray());
            Assert.Empty(ChunkMap.openPositions(MapModule.Empty<VecI, Chunk>()));
            // It fits here because its left opening meets the corner's right one.
            Assert.True(ChunkMap.canInsert(new Chunk(LeftOnly), new VecI(1, 0), single));
            // It is rejected here because its closed top would face the corner's open bottom.
            Assert.False(ChunkMap.canInsert(new Chunk(LeftOnly), new VecI(0, 1), single));
            // It is accepted above the corner because both touching sides are closed, so a chunk
            // need not connect, only agree.
            Assert.True(ChunkMap.canInsert(new Chunk(LeftOnly), new VecI(0, -1), single));
        }

        [Fact]
        public void OnlyFloorInsideAChunkIsTraversable()
        {
            var map = CornerMap(2);
            FSharpFunc<Vec, bool> at = FuncConvert.FromFunc<Vec, bool>(p => WorldMap.traversable.Invoke(p).Invoke(map));
            Assert.True(at.Invoke(vec(200, 200)));
            // (410,200) lies in the left corridor of the room at (1,0), which spans x 400 to 440.
            Assert.True(at.Invoke(vec(410, 200)));
            // (10,10) is in chunk (0,0) but outside its wall at 40.
            Assert.False(at.Invoke(vec(10, 10)));
            Assert.False(at.Invoke(vec(600, 600)));
            Assert.False(at.Invoke(vec(-5, 200)));
            Assert.False(at.Invoke(vec(900, 200)));
        }

        static Vec Round(Vec v) => vec(System.Math.Round(v.x), System.Math.Round(v.y));

        [Fact]
        public void WallsLeaveOutTheEdgesOpenChunksShare()
        {
            var edges = CornerMap(3).edges.Select(e => (Round(e[0]), Round(e[1]))).ToList();
            // Corner has 12 points and the one-sided rooms 8 each, one edge per point. Each of the
            // two joins drops the corridor end of both rooms, 2 × 2 = 4.
            Assert.Equal(12 + 8 + 8 - 4, edges.Count);
            // This is the corner room's closed left wall, with its sides at 40 and 360.
            Assert.Contains((vec(40, 40), vec(40, 360)), edges);
            Assert.DoesNotContain((vec(400, 120), vec(400, 280)), edges);
            Assert.DoesNotContain((vec(120, 400), vec(280, 400)), edges);
        }

        [Fact]
        public void DiffReportsAddedAndRemovedEntries()
        {
            var equals = FuncConvert.FromFunc<string, FSharpFunc<string, bool>>(a => FuncConvert.FromFunc<string, bool>(b => a == b));
            // From [a,b,c] to [a,x,b,d]: Added carries the index in the new list (x at 1, d at 3),
            // and Removed carries the index in the old one (c at 2).
            var diff = List.diff(ListModule.OfArray(new[] { "a", "b", "c" }), ListModule.OfArray(new[] { "a", "x", "b", "d" }), equals)
                .Select(r => r is Extensions.DomainTypes.DiffResult<string>.Added added ? $"+{added.index}{added.value}" : $"-{((Extensions.DomainTypes.DiffResult<string>.Removed)r).index}");
            Assert.Equal(new[] { "+1x", "-2", "+3d" }, diff);
        }

        [Fact]
        public void SetAndStringHelpers()
        {
            Assert.True(Set.hasCommonElement(SetModule.OfArray(new[] { 1, 2 }), SetModule.OfArray(new[] { 2, 3 })));
            Assert.False(Set.hasCommonElement(SetModule.OfArray(new[] { 1 }), SetModule.OfArray(new[] { 2 })));
            Assert.False(Set.hasCommonElement(SetModule.Empty<int>(), SetModule.Empty<int>()));
            Assert.Equal("a, b", String.join(", ", new[] { "a", "b" }));
            // Only the last extension is dropped; a name without a dot comes back as is.
            Assert.Equal("a.b", String.dropExtension("a.b.png"));
            Assert.Equal("abc", String.dropExtension("abc"));
        }
    }
}
