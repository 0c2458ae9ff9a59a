/*
 * Turns a map of chunk positions to chunks into a placement and geometry model. Each chunk has
 * four connection flags, and the code pairs them across adjacent positions in two ways.
 * openPositions finds empty cells that an existing chunk connects into, and canInsert checks that
 * a candidate chunk's flags agree with every neighbour it would touch. grid and edges both call
 * bounds, so the smallest occupied position becomes the origin. grid rasterises each chunk's mesh
 * into a 20-by-20 block of cells, and edges returns the meshes' outline segments scaled into one
 * shared coordinate space.
 */
using System;
using System.Linq;
using static Common;
using System.Collections.Generic;
using Telnobex.Geometry;
using Vec = Telnobex.Geometry.DomainTypes.Vec;
using static Telnobex.Geometry.DomainTypes;
using static Telnobex.Common.DomainTypes;
using Telnobex.Extensions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ByRefKinds;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.Operators;
using static Microsoft.FSharp.Core.StringModule;
using static Microsoft.FSharp.Core.OptionModule;

namespace Telnobex.Environment
{
    public static partial class ChunkMap
    {
        /// <summary>
        /// Takes the neighbours of every occupied position and drops those already in the map. It
        /// keeps a cell when at least one adjacent chunk has its facing flag set. A cell next to
        /// several chunks is yielded once per chunk, so duplicates are not removed.
        /// </summary>
        public static IEnumerable<VecI> openPositions(FSharpMap<VecI, DomainTypes.Chunk> map)
        {
            return SeqModule.Filter(
                FuncConvert.FromFunc<VecI, bool>(pos => SeqModule.Exists(FuncConvert.FromFunc<FSharpOption<bool>, bool>(option => OptionModule.DefaultValue(false, option)), ChunkMap.neighborConnections(map, pos))),
                SeqModule.Filter(
                    FuncConvert.FromFunc<VecI, bool>(x => !map.ContainsKey(x)),
                    SeqModule.Collect<Tuple<VecI, DomainTypes.Chunk>, FSharpList<VecI>, VecI>(FuncConvert.FromFunc<Tuple<VecI, DomainTypes.Chunk>, FSharpList<VecI>>(x => Common.VecI.neighbors(x.Item1)), MapModule.ToSeq(map))));
        }

        /// <summary>
        /// Yields one value per side: None when no chunk is there, otherwise that chunk's flag
        /// facing pos. The +x neighbour reports Item3, -x reports Item1, -y reports Item2 and +y
        /// reports Item4.
        /// </summary>
        private static IEnumerable<FSharpOption<bool>> neighborConnections(FSharpMap<VecI, DomainTypes.Chunk> map, VecI pos)
        {
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(chunk => chunk.connections.Item3), MapModule.TryFind(pos + new VecI(1, 0), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(chunk => chunk.connections.Item1), MapModule.TryFind(pos - new VecI(1, 0), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(chunk => chunk.connections.Item2), MapModule.TryFind(pos - new VecI(0, 1), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(chunk => chunk.connections.Item4), MapModule.TryFind(pos + new VecI(0, 1), map));
        }

        public static bool xor(bool a, bool b)
        {
            if (a)
            {
                return !b;
            }
            return b;
        }

        /// <summary>
        /// Missing neighbours default to true, so on an empty map or an isolated position any chunk
        /// can be inserted.
        /// </summary>
        public static bool canInsert(DomainTypes.Chunk chunk, VecI pos, FSharpMap<VecI, DomainTypes.Chunk> map)
        {
            return SeqModule.ForAll<FSharpOption<bool>>(FuncConvert.FromFunc<FSharpOption<bool>, bool>(option => OptionModule.DefaultValue(true, option)), ChunkMap.neighborMatches(chunk, pos, map));
        }

        /// <summary>
        /// Each value is true when both facing flags are set or both are clear. For example, the +x
        /// neighbour's Item3 must equal this chunk's Item1.
        /// </summary>
        private static IEnumerable<FSharpOption<bool>> neighborMatches(DomainTypes.Chunk chunk, VecI pos, FSharpMap<VecI, DomainTypes.Chunk> map)
        {
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(rightChunk => !ChunkMap.xor(rightChunk.connections.Item3, chunk.connections.Item1)), MapModule.TryFind(pos + new VecI(1, 0), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(leftChunk => !ChunkMap.xor(leftChunk.connections.Item1, chunk.connections.Item3)), MapModule.TryFind(pos - new VecI(1, 0), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(topChunk => !ChunkMap.xor(topChunk.connections.Item2, chunk.connections.Item4)), MapModule.TryFind(pos - new VecI(0, 1), map));
            yield return OptionModule.Map(FuncConvert.FromFunc<DomainTypes.Chunk, bool>(bottomChunk => !ChunkMap.xor(bottomChunk.connections.Item4, chunk.connections.Item2)), MapModule.TryFind(pos + new VecI(0, 1), map));
        }

        /// <summary>
        /// Like bounds, this throws on an empty map.
        /// </summary>
        public static bool[,] grid(FSharpMap<VecI, DomainTypes.Chunk> chunkMap)
        {

            var extent = ChunkMap.bounds(chunkMap);
            var upper = extent.Item2;
            var lower = extent.Item1;

            // Each chunk covers 20 cells per axis. Occupied x from -1 to 1 gives (1-(-1)+1)*20 =
            // 60 cells.
            var dim = (upper - lower + new VecI(1, 1)) * 20;
            return Array2DModule.InitializeBased<bool>(0, 0, dim.x, dim.y,
                FuncConvert.FromFunc<int, int, bool>((x, y) =>
                {
                    // Integer division picks the chunk, which is safe because x and y are never
                    // negative. With x=45 and lower.x=-1, pos.x = 2-1 = 1.
                    var pos = new VecI(x / 20, y / 20) + lower;
                    // This is the cell offset inside that chunk, from 0 to 19; for x=45 it gives
                    // 45-40 = 5.
                    var pixelPos = new VecI(x, y) - (pos - lower) * 20;
                    if (chunkMap.ContainsKey(pos))
                    {
                        // The 0.05 shift and the negated y are applied before testing the point
                        // against the mesh. Cells of unoccupied positions stay false.
                        var absolute = Chunk.gridPosToAbsolute(pixelPos) + vec(0.05, 0.05);
                        return Mesh.contains(vec(absolute.x, -absolute.y), chunkMap[pos].mesh);
                    }
                    return false;
                }));
        }

        /// <summary>
        /// Like bounds, this throws on an empty map.
        /// </summary>
        public static FSharpList<FSharpList<Vec>> edges(FSharpMap<VecI, DomainTypes.Chunk> chunkMap)
        {
            var lower = ChunkMap.bounds(chunkMap).Item1;
            // Rounding is done only on the key given to onlyUniqueBy, so the returned segments
            // themselves stay unrounded.
            var round = FuncConvert.FromFunc<Vec, Vec>(v => Geometry.Vec.map(FuncConvert.FromFunc<double, double>(x => Math.Round(x)), v));
            var roundSegment = FuncConvert.FromFunc<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(segment => new Tuple<Vec, Vec>(round.Invoke(segment.Item1), round.Invoke(segment.Item2)));
            return SeqModule.ToList<FSharpList<Vec>>(SeqModule.Map<Tuple<Vec, Vec>, FSharpList<Vec>>(
                FuncConvert.FromFunc<Tuple<Vec, Vec>, FSharpList<Vec>>(x => Pair.toList<Vec>(x.Item1, x.Item2)),
                Seq.onlyUniqueBy<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(
                    FuncConvert.FromFunc<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(x => roundSegment.Invoke(Segment.orient(x.Item1, x.Item2))),
                    SeqModule.Map<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(
                        FuncConvert.FromFunc<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(
                            segment => {
                                // The 20 * 10 factor scales the 2-unit chunk layout by 200. A
                                // local endpoint (1,0) on the chunk at lower ends up at (400,200).
                                return new Tuple<Vec, Vec>(segment.Item1 * 20.0 * 10.0, segment.Item2 * 20.0 * 10.0);
                            }),
                        SeqModule.Collect<Tuple<VecI, DomainTypes.Chunk>, IEnumerable<Tuple<Vec, Vec>>, Tuple<Vec, Vec>>(
                        FuncConvert.FromFunc<Tuple<VecI, DomainTypes.Chunk>, IEnumerable<Tuple<Vec, Vec>>>(entry =>
                        {
                            var pos = entry.Item1;
                            var chunk = entry.Item2;
                            // Each chunk spans 2 units, so its centre sits at odd coordinates; the
                            // chunk at lower is centred at (1,1).
                            var centre = toVec(pos - lower) * 2.0 + vec(1.0, 1.0);
                            return SeqModule.Map<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(
                                FuncConvert.FromFunc<Tuple<Vec, Vec>, Tuple<Vec, Vec>>(
                                    segment => new Tuple<Vec, Vec>(centre + segment.Item1, centre + segment.Item2)),
                                        Mesh.outline(Mesh.mirrorY(chunk.mesh)));
                        }), MapModule.ToSeq(chunkMap))
                ))));
        }

        /// <summary>
        /// The lowest and the highest chunk position on each axis.
        /// </summary>
        public static Tuple<VecI, VecI> bounds(FSharpMap<VecI, DomainTypes.Chunk> map)
        {
            // Enumerable.Min and Max throw InvalidOperationException on an empty map, so callers
            // need at least one chunk.
            var keys = map.Keys;
            return Tuple.Create(new VecI(keys.Min(k => k.x), keys.Min(k => k.y)), new VecI(keys.Max(k => k.x), keys.Max(k => k.y)));
        }
    }
}
