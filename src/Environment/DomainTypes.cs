using System;
using Microsoft.FSharp.Collections;
using static Telnobex.Geometry.DomainTypes;
using VecI = Telnobex.Common.DomainTypes.VecI;

namespace Telnobex.Environment
{
    public static class DomainTypes
    {
        /// <summary>
        /// One chunk of the map: a polygon in [-1,1]², y up, and which of its sides (right, bottom,
        /// left, top) are open, that is, hold the point just inside their middle.
        /// </summary>
        public sealed class Chunk
        {
            public readonly Tuple<bool, bool, bool, bool> connections;
            public readonly Vec[] mesh;

            public Chunk(Vec[] mesh)
            {
                this.mesh = mesh;
                connections = Tuple.Create(Geometry.Mesh.contains(vec(0.95, 0), mesh), Geometry.Mesh.contains(vec(0, -0.95), mesh),
                    Geometry.Mesh.contains(vec(-0.95, 0), mesh), Geometry.Mesh.contains(vec(0, 0.95), mesh));
            }
        }

        /// <summary>
        /// The placed chunks, with the walkable grid (20 cells a chunk) and the walls made from them.
        /// </summary>
        public sealed class WorldMap
        {
            public readonly FSharpMap<VecI, Chunk> chunks;
            public readonly bool[,] grid;
            public readonly FSharpList<FSharpList<Vec>> edges;

            public WorldMap(FSharpMap<VecI, Chunk> chunks)
            {
                this.chunks = chunks;
                grid = ChunkMap.grid(chunks);
                edges = ChunkMap.edges(chunks);
            }
        }
    }

    public static class Chunk
    {
        /// <summary>
        /// Grid cell 0..19 of a chunk to its corner in the chunk's [-1,1] space.
        /// </summary>
        public static Vec gridPosToAbsolute(VecI cell) => toVec(cell) * 0.1 - vec(1, 1);
    }
}
