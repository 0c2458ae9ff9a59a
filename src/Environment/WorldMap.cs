using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Telnobex.Geometry.DomainTypes;
using VecI = Telnobex.Common.DomainTypes.VecI;

namespace Telnobex.Environment
{
    public static class WorldMap
    {
        /// <summary>
        /// The first mesh goes to (0,0); each further one (in an order drawn from random when
        /// shuffle is set) to a random open position where it fits, or nowhere when none fits.
        /// </summary>
        public static readonly FSharpFunc<Common.DomainTypes.IRandom, FSharpFunc<bool, FSharpFunc<FSharpList<Vec[]>, Environment.DomainTypes.WorldMap>>> fromMeshes =
            FuncConvert.FromFunc<Common.DomainTypes.IRandom, FSharpFunc<bool, FSharpFunc<FSharpList<Vec[]>, Environment.DomainTypes.WorldMap>>>(random =>
                FuncConvert.FromFunc<bool, FSharpFunc<FSharpList<Vec[]>, Environment.DomainTypes.WorldMap>>(shuffle =>
                    FuncConvert.FromFunc<FSharpList<Vec[]>, Environment.DomainTypes.WorldMap>(model =>
                    {
                        var map = MapModule.OfList(ListModule.Singleton(Tuple.Create(new VecI(0, 0), new Environment.DomainTypes.Chunk(model.Head))));
                        var rest = shuffle ? model.Tail.OrderBy(_ => random.Float()).ToList() : model.Tail.ToList();
                        foreach (var mesh in rest)
                        {
                            var chunk = new Environment.DomainTypes.Chunk(mesh);
                            var fits = ChunkMap.openPositions(map).Distinct().Where(pos => ChunkMap.canInsert(chunk, pos, map)).ToList();
                            if (fits.Count > 0)
                            {
                                map = map.Add(fits[(int)(random.Float() * fits.Count)], chunk);
                            }
                        }
                        return new Environment.DomainTypes.WorldMap(map);
                    })));

        /// <summary>
        /// Whether the grid cell under a world point is walkable; outside the grid it is not.
        /// </summary>
        public static readonly FSharpFunc<Vec, FSharpFunc<Environment.DomainTypes.WorldMap, bool>> traversable =
            FuncConvert.FromFunc<Vec, FSharpFunc<Environment.DomainTypes.WorldMap, bool>>(pos =>
                FuncConvert.FromFunc<Environment.DomainTypes.WorldMap, bool>(map =>
                {
                    int x = (int)Math.Floor(pos.x / 20), y = (int)Math.Floor(pos.y / 20);
                    return x >= 0 && y >= 0 && x < map.grid.GetLength(0) && y < map.grid.GetLength(1) && map.grid[x, y];
                }));
    }
}
