/*
 * Builds playable worlds by name and supplies the script and unit-sequence pieces that level code
 * composes. The public map pairs a level name with a curried factory that takes a resource manager
 * and then a random source. The shooting range factory loads a mesh map and places a line of
 * friendly marines and a dummy. The nested closure classes plug into the Behavior state machine:
 * GetConfig reads the World config, BindConfig hands it to WaitForSpawners, and WhileLoop repeats
 * a one-step wait while any Spawner unit remains. Two sequence classes implement F#
 * generated-sequence enumerators of enemy units, one at fixed offsets and one filling the
 * traversable grid cells nearest a centre point.
 */
namespace Telnobex {
    using System.Collections.Generic;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using static Telnobex.Geometry.DomainTypes;
    using FsUnit = Microsoft.FSharp.Core.Unit;
    using DomainTypes = Telnobex.Game.DomainTypes;
    using Script = Telnobex.Behavior.DomainTypes.StateMachine<Microsoft.FSharp.Core.Unit, ScriptState, GlobalEffect>;
    using ConfigScript = Telnobex.Behavior.DomainTypes.StateMachine<World, ScriptState, GlobalEffect>;
    using WorldFactory = Microsoft.FSharp.Core.FSharpFunc<Telnobex.Presentation.DomainTypes.IResourceManager, Microsoft.FSharp.Core.FSharpFunc<Telnobex.Common.DomainTypes.IRandom, World>>;

    /// <summary>
    /// Provides a dictionary of all the different levels
    /// </summary>
    public static partial class Levels {
        /// <summary>
        /// The only entry is keyed "shootingrange", so a lookup of any other name finds nothing.
        /// The factory is curried: callers apply the resource manager first and the random source
        /// second.
        /// </summary>
        private static readonly FSharpMap<string, WorldFactory> worldFactoryMap =
            new FSharpMap<string, WorldFactory>(new[] {
                System.Tuple.Create<string, WorldFactory>("shootingrange", ShootingRange.Instance)
            });

        /// <summary>
        /// Returns the same map instance each time. F# maps are immutable, so callers cannot add
        /// levels to it in place.
        /// </summary>
        public static FSharpMap<string, WorldFactory> worldFactories => worldFactoryMap;

        /// <summary>
        /// Returns a curried function that takes an argument, then a config, then yields a state
        /// machine whose value is a UIFilter. FilterProcessorStep does the work with proc.
        /// </summary>
        internal static FSharpFunc<TArg, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>>> FilterProcessor<TArg, TConfig, TState>(FSharpFunc<TArg, DomainTypes.UIFilter> proc) {
            return new FilterProcessorStep<TArg, TConfig, TState>(proc);
        }

        /// <summary>
        /// Fixes TArg to UIFilter, so ObjectiveFilter for this objective text serves as the
        /// function from one UIFilter to the next.
        /// </summary>
        internal static FSharpFunc<DomainTypes.UIFilter, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>>> ShowObjective<TConfig, TState>(string objective) {
            return FilterProcessor<DomainTypes.UIFilter, TConfig, TState>(new ObjectiveFilter(objective));
        }

        /// <summary>
        /// TState must expose a time step. AttackScript for pos is built as a function taking unit,
        /// and DelayedStep turns it into a function that takes only the config.
        /// </summary>
        internal static FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FsUnit, TState, GlobalEffect>> Attack<TConfig, TState>(Vec pos) where TState : Behavior.DomainTypes.IWithDt {
            FSharpFunc<FsUnit, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FsUnit, TState, GlobalEffect>>> script = new AttackScript<TConfig, TState>(pos);
            return new DelayedStep<TConfig, TState>(script);
        }

        /// <summary>
        /// The second argument is ignored. Seq filtering is lazy, so UnitFilter runs only when the
        /// result is enumerated, over the world.Units value read at call time.
        /// </summary>
        internal static IEnumerable<DomainTypes.IUnit> FilteredUnits(World world, FsUnit _) {
            return SeqModule.Filter(UnitFilter.Instance, world.Units);
        }

        /// <summary>
        /// Walks the F# list from head to tail using F# structural equality and stops at the first
        /// match. An empty list gives false. For example, Contains(3, [1;3;3]) returns true at the
        /// second node.
        /// </summary>
        internal static bool Contains<T>(T element, FSharpList<T> list) {
            for (var rest = list; !rest.IsEmpty; rest = rest.Tail) {
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(element, rest.Head)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Because it derives from the two-argument optimized closure, the curried call
        /// Invoke(resourceManager).Invoke(random) reaches the two-argument Invoke below.
        /// </summary>
        internal sealed class ShootingRange : OptimizedClosures.FSharpFunc<Presentation.DomainTypes.IResourceManager, Common.DomainTypes.IRandom, World> {
            internal static readonly ShootingRange Instance = new ShootingRange();

            public override World Invoke(Presentation.DomainTypes.IResourceManager resourceManager, Common.DomainTypes.IRandom random) {
                var model = resourceManager.Model("Test-Corner");
                var map = Environment.WorldMap.fromMeshes.Invoke(random).Invoke(true).Invoke(model);
                var world = new World(resourceManager, map);
                // With cp at (200,200), the marines stand at (150,200), (200,200) and (250,200),
                // and the dummy at (200,275).
                var cp = vec(200, 200);
                var soldiers = new DomainTypes.IUnit[] {
                    new Unit.Marine.Shell(world, cp + vec(-50, 0), DomainTypes.Team.Friendly),
                    new Unit.Marine.Shell(world, cp + vec(0, 0), DomainTypes.Team.Friendly),
                    new Unit.Marine.Shell(world, cp + vec(50, 0), DomainTypes.Team.Friendly),
                    new Unit.Dummy(world, cp + vec(0, 100 - 25))
                };
                // Every unit is constructed against world before any is added. The world's units
                // are then filled in array order.
                foreach (var soldier in soldiers) {
                    world.Add(soldier);
                }
                return world;
            }
        }

        /// <summary>
        /// Matches by runtime type, so subclasses of Spawner also count.
        /// </summary>
        internal sealed class IsSpawner : FSharpFunc<DomainTypes.IUnit, bool> {
            internal static readonly IsSpawner Instance = new IsSpawner();

            public override bool Invoke(DomainTypes.IUnit unit) {
                return unit is Unit.Spawner;
            }
        }

        /// <summary>
        /// Ignores its unit argument and reads world.Units on every call, so the loop condition
        /// follows spawners as they leave the world while the script runs.
        /// </summary>
        internal sealed class SpawnersRemain : FSharpFunc<FsUnit, bool> {
            public World world;

            internal SpawnersRemain(World world) {
                this.world = world;
            }

            public override bool Invoke(FsUnit unit) {
                return ListModule.Exists(IsSpawner.Instance, world.Units);
            }
        }

        /// <summary>
        /// Ignores both unit and config and yields a Value step holding null (F# unit) with no
        /// effects.
        /// </summary>
        internal sealed class Done : OptimizedClosures.FSharpFunc<FsUnit, World, Script> {
            internal static readonly Done Instance = new Done();

            public override Script Invoke(FsUnit unit, World config) {
                return Script.NewValue(null, FSharpList<GlobalEffect>.Empty);
            }
        }

        /// <summary>
        /// Runs source and func through the state machine's bind with the given config, with source
        /// first and its unit result passed on to func.
        /// </summary>
        internal sealed class WaitThenDone : FSharpFunc<World, Script> {
            public FSharpFunc<FsUnit, FSharpFunc<World, Script>> func;
            public FSharpFunc<World, Script> source;

            public override Script Invoke(World config) {
                return Behavior.StateMachine.Detail.bind<FsUnit, World, FsUnit, ScriptState, GlobalEffect>(func, source, config);
            }
        }

        /// <summary>
        /// Each call builds a new pair: waitFor with 1.0 followed by Done. One loop iteration
        /// therefore waits and then yields unit.
        /// </summary>
        internal sealed class WaitStep : FSharpFunc<FsUnit, FSharpFunc<World, Script>> {
            internal static readonly WaitStep Instance = new WaitStep();

            public override FSharpFunc<World, Script> Invoke(FsUnit unit) {
                return new WaitThenDone {
                    func = Done.Instance,
                    source = Behavior.StateMachine.waitFor<World, ScriptState, GlobalEffect>(1d)
                };
            }
        }

        /// <summary>
        /// Hands func and the config to the state machine's delay helper. WaitForSpawners uses it
        /// as the loop body.
        /// </summary>
        internal sealed class DelayedWait : FSharpFunc<World, Script> {
            public FSharpFunc<FsUnit, FSharpFunc<World, Script>> func;

            internal DelayedWait(FSharpFunc<FsUnit, FSharpFunc<World, Script>> func) {
                this.func = func;
            }

            public override Script Invoke(World config) {
                return Behavior.StateMachine.Detail.delay<World, FsUnit, ScriptState, GlobalEffect>(func, config);
            }
        }

        /// <summary>
        /// pred takes only unit, so any state it tests must be captured, as SpawnersRemain captures
        /// its world.
        /// </summary>
        internal sealed class WhileLoop : FSharpFunc<World, Script> {
            public FSharpFunc<FsUnit, bool> pred;
            public FSharpFunc<World, Script> body;

            internal WhileLoop(FSharpFunc<FsUnit, bool> pred, FSharpFunc<World, Script> body) {
                this.pred = pred;
                this.body = body;
            }

            public override Script Invoke(World config) {
                return Behavior.StateMachine.Detail.whileLoop<World, FsUnit, ScriptState, GlobalEffect>(pred, body, config);
            }
        }

        /// <summary>
        /// Receives the world from BindConfig and captures it in SpawnersRemain. It returns a loop
        /// that repeats the one-step wait while a Spawner remains.
        /// </summary>
        internal sealed class WaitForSpawners : FSharpFunc<World, FSharpFunc<World, Script>> {
            internal static readonly WaitForSpawners Instance = new WaitForSpawners();

            public override FSharpFunc<World, Script> Invoke(World world) {
                FSharpFunc<FsUnit, bool> predicate = new SpawnersRemain(world);
                FSharpFunc<World, Script> body = new DelayedWait(WaitStep.Instance);
                return new WhileLoop(predicate, body);
            }
        }

        /// <summary>
        /// Returns the config itself as the step value with no effects. A following bind can then
        /// pass the current World to the next function.
        /// </summary>
        internal sealed class GetConfig : FSharpFunc<World, ConfigScript> {
            internal static readonly GetConfig Instance = new GetConfig();

            public override ConfigScript Invoke(World config) {
                return ConfigScript.NewValue(config, FSharpList<GlobalEffect>.Empty);
            }
        }

        /// <summary>
        /// Binds with World as the intermediate value type, whereas WaitThenDone binds on unit.
        /// </summary>
        internal sealed class BindConfig : FSharpFunc<World, Script> {
            public FSharpFunc<World, FSharpFunc<World, Script>> func;
            public FSharpFunc<World, ConfigScript> source;

            public override Script Invoke(World config) {
                return Behavior.StateMachine.Detail.bind<World, World, FsUnit, ScriptState, GlobalEffect>(func, source, config);
            }
        }

        /// <summary>
        /// Each call builds a new BindConfig chaining GetConfig into WaitForSpawners. The world
        /// tested is the config the script runs with, not one fixed when the script is built.
        /// </summary>
        internal sealed class SpawnerWatch : FSharpFunc<FsUnit, FSharpFunc<World, Script>> {
            internal static readonly SpawnerWatch Instance = new SpawnerWatch();

            public override FSharpFunc<World, Script> Invoke(FsUnit unit) {
                return new BindConfig {
                    func = WaitForSpawners.Instance,
                    source = GetConfig.Instance
                };
            }
        }

        /// <summary>
        /// Has the same shape as DelayedWait: it hands func and the config to delay.
        /// </summary>
        internal sealed class DelayedScript : FSharpFunc<World, Script> {
            public FSharpFunc<FsUnit, FSharpFunc<World, Script>> func;

            internal DelayedScript(FSharpFunc<FsUnit, FSharpFunc<World, Script>> func) {
                this.func = func;
            }

            public override Script Invoke(World config) {
                return Behavior.StateMachine.Detail.delay<World, FsUnit, ScriptState, GlobalEffect>(func, config);
            }
        }

        /// <summary>
        /// Maps a cell of the 11x11 index grid to a world position near pos and asks the map
        /// whether that position is traversable.
        /// </summary>
        internal sealed class TraversableCell : FSharpFunc<System.Tuple<int, int>, bool> {
            public World world;
            public Vec pos;

            internal TraversableCell(World world, Vec pos) {
                this.world = world;
                this.pos = pos;
            }

            public override bool Invoke(System.Tuple<int, int> cell) {
                int x = cell.Item1;
                int y = cell.Item2;
                // Indices 0..10 are shifted by 5 so that cell (5,5) is pos itself, then scaled by
                // 20. Cell (7,3) gives offset (40,-40), and the grid covers -100..100 on each
                // axis.
                var offset = toVec(new Common.DomainTypes.VecI(x - 5, y - 5)) * 20d;
                return Environment.WorldMap.traversable.Invoke(pos + offset).Invoke(world.Map);
            }
        }

        /// <summary>
        /// Used with Initialize(11, ...) to produce the indices 0 to 10 for one grid axis.
        /// </summary>
        internal sealed class FirstIdentity : FSharpFunc<int, int> {
            internal static readonly FirstIdentity Instance = new FirstIdentity();

            public override int Invoke(int x) {
                return x;
            }
        }

        internal sealed class SecondIdentity : FSharpFunc<int, int> {
            internal static readonly SecondIdentity Instance = new SecondIdentity();

            public override int Invoke(int x) {
                return x;
            }
        }

        /// <summary>
        /// Enumerates a fixed squad of eight units: three from Soldier with ctx and five enemy
        /// marines, each at a set offset from pos.
        /// </summary>
        internal sealed class FixedPositionSquad : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<DomainTypes.IUnit> {
            public World world;
            public Unit.Context ctx;
            public Vec pos;
            public int pc;
            public DomainTypes.IUnit current;

            public FixedPositionSquad(World world, Unit.Context ctx, Vec pos, int pc, DomainTypes.IUnit current) {
                this.world = world;
                this.ctx = ctx;
                this.pos = pos;
                this.pc = pc;
                this.current = current;
            }

            /// <summary>
            /// pc records how far the sequence has gone. A return of 1 means current holds a new
            /// unit, and 0 means the sequence has ended.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<DomainTypes.IUnit> next) {
                switch (pc) {
                case 1:
                    pc = 2;
                    current = Soldier(world, ctx, pos + vec(60, -20));
                    return 1;
                case 2:
                    pc = 3;
                    current = Soldier(world, ctx, pos + vec(-80, 0));
                    return 1;
                case 3:
                    pc = 4;
                    current = new Unit.Marine.Shell(world, pos + new Vec(20, 0), DomainTypes.Team.Enemy);
                    return 1;
                case 4:
                    pc = 5;
                    current = new Unit.Marine.Shell(world, pos - Geometry.Vec.xy(20), DomainTypes.Team.Enemy);
                    return 1;
                case 5:
                    pc = 6;
                    current = new Unit.Marine.Shell(world, pos + vec(20, -20), DomainTypes.Team.Enemy);
                    return 1;
                case 6:
                    pc = 7;
                    current = new Unit.Marine.Shell(world, pos - new Vec(0, 20), DomainTypes.Team.Enemy);
                    return 1;
                case 7:
                    pc = 8;
                    // Subtracting (0,-20) puts this marine at pos+(0,20), opposite the one above.
                    current = new Unit.Marine.Shell(world, pos - new Vec(0, -20), DomainTypes.Team.Enemy);
                    return 1;
                // After the eighth unit, pc stays at 9, so later calls keep returning 0 with
                // current null.
                case 8:
                case 9:
                    pc = 9;
                    current = null;
                    return 0;
                // Any pc outside 1 to 9, including the 0 set by GetFreshEnumerator, starts the
                // sequence with the first Soldier at pos+(40,60).
                default:
                    pc = 1;
                    current = Soldier(world, ctx, pos + vec(40, 60));
                    return 1;
                }
            }

            /// <summary>
            /// Setting pc to 9 makes the next GenerateNext report the end.
            /// </summary>
            public override void Close() {
                pc = 9;
            }

            public override bool CheckClose => false;

            public override DomainTypes.IUnit LastGenerated => current;

            /// <summary>
            /// Each enumeration restarts from pc 0 with the same world, ctx and pos, so enumerating
            /// twice creates a second set of new unit objects.
            /// </summary>
            public override IEnumerator<DomainTypes.IUnit> GetFreshEnumerator() {
                return new FixedPositionSquad(world, ctx, pos, 0, null);
            }
        }

        internal sealed partial class SquadSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<DomainTypes.IUnit> {
            public World world;
            public Vec pos;
            public int pc;
            public DomainTypes.IUnit current;

            public SquadSequence(World world, Vec pos, int pc, DomainTypes.IUnit current) {
                this.world = world;
                this.pos = pos;
                this.pc = pc;
                this.current = current;
            }

            /// <summary>
            /// Traversable cells sorted by distance from the centre. The list is built on the first
            /// GenerateNext and kept for this enumerator only.
            /// </summary>
            private List<System.Tuple<int, int>> cells;

            /// <summary>
            /// pc counts the marines given so far: each goes on the next traversable cell of the
            /// 11x11 grid around pos, nearest first, up to squadSize.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<DomainTypes.IUnit> next) {
                // AllPairs gives 121 pairs with the first index outer. They are filtered by
                // TraversableCell and ordered by squared distance from (5,5). OrderBy is stable,
                // so ties keep AllPairs order. With the centre traversable, the first marine
                // stands at pos and the next four at offsets (-20,0), (0,-20), (0,20) and (20,0).
                cells ??= System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(
                    SeqModule.Filter(new TraversableCell(world, pos), SeqModule.AllPairs(SeqModule.Initialize(11, FirstIdentity.Instance), SeqModule.Initialize(11, SecondIdentity.Instance))),
                    cell => (cell.Item1 - 5) * (cell.Item1 - 5) + (cell.Item2 - 5) * (cell.Item2 - 5)));
                // The squad is cut short when there are fewer traversable cells than squadSize.
                // With no traversable cells, nothing is produced.
                if (pc >= System.Math.Min(squadSize, cells.Count)) {
                    current = null;
                    return 0;
                }
                var offset = toVec(new Common.DomainTypes.VecI(cells[pc].Item1 - 5, cells[pc].Item2 - 5)) * 20d;
                // pc is advanced only after its cell has been read, so it now indexes the next
                // cell.
                pc = pc + 1;
                current = new Unit.Marine.Shell(world, pos + offset, DomainTypes.Team.Enemy);
                return 1;
            }

            /// <summary>
            /// Setting pc to squadSize meets the bound check even when cells is shorter, so the
            /// next call ends the sequence.
            /// </summary>
            public override void Close() {
                pc = squadSize;
            }

            public override bool CheckClose => false;

            public override DomainTypes.IUnit LastGenerated => current;

            /// <summary>
            /// A new instance starts with pc 0 and cells null, so each enumeration checks
            /// traversability again and creates new marines.
            /// </summary>
            public override IEnumerator<DomainTypes.IUnit> GetFreshEnumerator() {
                return new SquadSequence(world, pos, 0, null);
            }
        }
    }
}
