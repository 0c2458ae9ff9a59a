/*
 * Builds each level as a curried function from a resource manager and a random source to a World.
 * The function fills the world with units and then attaches a script: a state machine over
 * ScriptState that either waits or finishes with a value and a list of GlobalEffect. The small
 * step classes here finish at once. Each one emits a single effect, publishes an objective filter,
 * or emits nothing, and they are chained with bind and combine into longer scripts. Scripts are
 * built only after every unit is placed, starting from the centre of chunk (0,0). The tutorial
 * orders its steps so that the camera move, the objective and the attack come before the spawner
 * watch starts.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Telnobex.Geometry.DomainTypes;
using DomainTypes = Telnobex.Game.DomainTypes;
using FUnit = Microsoft.FSharp.Core.Unit;
using Script = Telnobex.Behavior.DomainTypes.StateMachine<Microsoft.FSharp.Core.Unit, Telnobex.ScriptState, Telnobex.GlobalEffect>;
using LevelFactory = Microsoft.FSharp.Core.FSharpFunc<Telnobex.Presentation.DomainTypes.IResourceManager, Microsoft.FSharp.Core.FSharpFunc<Telnobex.Common.DomainTypes.IRandom, Telnobex.World>>;

namespace Telnobex
{
    public static partial class Levels
    {
        /// <summary>
        /// How many marines an attack sends.
        /// </summary>
        internal const int squadSize = 4;

        /// <summary>
        /// Builds an enemy marine at pos from the world and pos alone; the context argument is
        /// ignored.
        /// </summary>
        internal static DomainTypes.IUnit Soldier(World world, Unit.Context ctx, Vec pos) => new Unit.Marine.Shell(world, pos, DomainTypes.Team.Enemy);

        /// <summary>
        /// The player's units.
        /// </summary>
        internal sealed class UnitFilter : FSharpFunc<DomainTypes.IUnit, bool>
        {
            /// <summary>
            /// The filter holds no state, so one shared instance serves every caller, and its
            /// Invoke can be passed straight to LINQ.
            /// </summary>
            internal static readonly UnitFilter Instance = new UnitFilter();

            /// <summary>
            /// True only for marine shells on the friendly team; any other unit kind is rejected,
            /// whatever its team.
            /// </summary>
            public override bool Invoke(DomainTypes.IUnit unit) => unit is Unit.Marine.Shell shell && shell.team == DomainTypes.Team.Friendly;
        }

        internal sealed class ObjectiveFilter : FSharpFunc<DomainTypes.UIFilter, DomainTypes.UIFilter>
        {
            public string objective;

            internal ObjectiveFilter(string objective)
            {
                this.objective = objective;
            }

            /// <summary>
            /// The incoming filter is discarded: the result carries only the stored objective, and
            /// every other field of the new filter keeps its default.
            /// </summary>
            public override DomainTypes.UIFilter Invoke(DomainTypes.UIFilter filter) => new DomainTypes.UIFilter { objective = objective };
        }

        /// <summary>
        /// Makes the new filter, shows it and finishes with it.
        /// </summary>
        internal sealed class FilterProcessorStep<TArg, TConfig, TState> : FSharpFunc<TArg, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>>>
        {
            public FSharpFunc<TArg, DomainTypes.UIFilter> proc;

            internal FilterProcessorStep(FSharpFunc<TArg, DomainTypes.UIFilter> proc)
            {
                this.proc = proc;
            }

            public override FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>> Invoke(TArg arg)
            {
                // The filter is computed once per argument, before any config is supplied, so
                // every config later passed to the returned function sees the same filter.
                var filter = proc.Invoke(arg);
                // Finishes at once with a Value, never a Wait. The filter is both the result and
                // the single Objective effect, so a following bind step receives exactly the
                // filter that was shown.
                return FuncConvert.FromFunc<TConfig, Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>>(_ =>
                    Behavior.DomainTypes.StateMachine<DomainTypes.UIFilter, TState, GlobalEffect>.NewValue(filter, ListModule.Singleton(GlobalEffect.NewObjective(filter))));
            }
        }

        internal sealed class AttackScript<TConfig, TState> : FSharpFunc<FUnit, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TState, GlobalEffect>>>
        {
            public Vec pos;

            internal AttackScript(Vec pos)
            {
                this.pos = pos;
            }

            /// <summary>
            /// The unit argument is ignored; each call returns a new one-shot step that emits
            /// Attack at the stored position.
            /// </summary>
            public override FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TState, GlobalEffect>> Invoke(FUnit unitVar) => new EmitEffect<TConfig, TState>(GlobalEffect.NewAttack(pos));
        }

        /// <summary>
        /// Gives off the effect and finishes.
        /// </summary>
        internal sealed class EmitEffect<TConfig, TDt> : FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>
        {
            public GlobalEffect effect;

            internal EmitEffect(GlobalEffect effect)
            {
                this.effect = effect;
            }

            /// <summary>
            /// null is the F# unit value here, so the machine finishes with no result data and
            /// exactly one effect. It never waits, so the effect comes out in the same update in
            /// which the step starts.
            /// </summary>
            public override Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect> Invoke(TConfig config) =>
                Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>.NewValue(null, ListModule.Singleton(effect));
        }

        /// <summary>
        /// Finishes at once, with no effect.
        /// </summary>
        internal static class Finish<TConfig, TDt>
        {
            /// <summary>
            /// Cached once per generic instantiation; the unit and config arguments are both
            /// ignored, and the machine finishes with an empty effect list.
            /// </summary>
            internal static readonly FSharpFunc<FUnit, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> step =
                FuncConvert.FromFunc<FUnit, FSharpFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>>(_ =>
                    FuncConvert.FromFunc<TConfig, Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>(config =>
                        Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>.NewValue(null, FSharpList<GlobalEffect>.Empty)));
        }

        /// <summary>
        /// A level made from a model: three friendly marines and a mineral field in the first
        /// chunk, then in every further chunk, by turns, a spawner or a squad. The script is made
        /// from the centre of the first chunk.
        /// </summary>
        internal sealed class Level : OptimizedClosures.FSharpFunc<Presentation.DomainTypes.IResourceManager, Common.DomainTypes.IRandom, World>
        {
            /// <summary>
            /// Name of the model resource that the map meshes are read from.
            /// </summary>
            public string model;
            /// <summary>
            /// Given the centre of chunk (0,0), returns the world's script; it is called only after
            /// all units are placed.
            /// </summary>
            public Func<Vec, FSharpFunc<World, Script>> script;

            public override World Invoke(Presentation.DomainTypes.IResourceManager resources, Common.DomainTypes.IRandom random)
            {
                var map = Environment.WorldMap.fromMeshes.Invoke(random).Invoke(true).Invoke(resources.Model(model));
                var world = new World(resources, map);
                // Item1 is the lowest chunk key, so chunk centres are measured from the map's
                // lowest corner rather than from key (0,0).
                var lower = Environment.ChunkMap.bounds(map.chunks).Item1;
                // Keys are spaced 400 apart and (200,200) offsets into the middle. For example,
                // with lower = (-1,0), key (0,0) gives (1,0)*400 + (200,200) = (600,200).
                Func<Common.DomainTypes.VecI, Vec> centreOf = key => toVec(key - lower) * 400d + vec(200, 200);
                var start = centreOf(new Common.DomainTypes.VecI(0, 0));
                // Three friendly marines in a row 40 apart, centred on start; with start at
                // (200,200) they stand at x = 160, 200 and 240.
                foreach (var x in new[] { -40, 0, 40 })
                {
                    world.Add(new Unit.Marine.Shell(world, start + vec(x, 0), DomainTypes.Team.Friendly));
                }
                // One mineral field holding 1000, placed +100 in y from the middle marine.
                world.Add(new Unit.MineralField { world = world, texture = resources.Texture("minerals"), amount = 1000, Pos = start + vec(0, 100), Radius = 20 });
                // Alternates across chunks in iteration order: the first chunk other than the
                // start gets a spawner, the next a squad, and so on. The start chunk does not flip
                // the flag.
                var spawner = true;
                foreach (var chunk in map.chunks)
                {
                    var centre = centreOf(chunk.Key);
                    // Compares centres rather than keys, so the chunk whose centre equals start is
                    // skipped and receives no enemies.
                    if (centre != start)
                    {
                        // The spawner is wrapped in a one-element array so that both branches have
                        // the same IEnumerable type and share the Add loop.
                        foreach (var unit in spawner ? new DomainTypes.IUnit[] { new Unit.Spawner(world, centre) } : (System.Collections.Generic.IEnumerable<DomainTypes.IUnit>)new FixedPositionSquad(world, new Unit.Context(0, random), centre, 0, null))
                        {
                            world.Add(unit);
                        }
                        spawner = !spawner;
                    }
                }
                // Set last, so the script is built against a world that already holds every unit.
                world.script = script(start);
                return world;
            }
        }

        /// <summary>
        /// The script of every level but the tutorial: it watches the spawners.
        /// </summary>
        internal static LevelFactory Watched(string model) => new Level { model = model, script = _ => new DelayedScript(SpawnerWatch.Instance) };

        /// <summary>
        /// Each factory is built once, when its holder class is first used, and is shared by every
        /// load.
        /// </summary>
        internal static class TestCorner { internal static readonly LevelFactory level = Watched("Test-Corner"); }

        internal static class SquareCave { internal static readonly LevelFactory level = Watched("Square-Cave"); }

        internal static class LineOfFire { internal static readonly LevelFactory level = Watched("Line-Of-Fire"); }

        internal static class LineOfWraith { internal static readonly LevelFactory level = Watched("Line-Of-Wraith"); }

        /// <summary>
        /// The tutorial: the camera looks where the attack will come from, the objective shows, the
        /// attack comes, then the spawners are watched.
        /// </summary>
        internal static class Tutorial
        {
            /// <summary>
            /// The factory is built once, but the script function runs again on every load, using
            /// that load's start.
            /// </summary>
            internal static readonly LevelFactory level = new Level
            {
                model = "Tutorial",
                script = start =>
                {
                    // The attack point lies 120 from start in y. The camera target and the Attack
                    // effect both use it, so the camera looks where the attack lands.
                    var attackAt = start + vec(0, -120);
                    // combine runs the first machine to completion and then the second, so the
                    // spawner watch begins only after Attack has been emitted.
                    var attack = Behavior.StateMachine.Detail.combine<World, ScriptState, GlobalEffect, FUnit>(Attack<World, ScriptState>(attackAt), new DelayedScript(SpawnerWatch.Instance));
                    // ShowObjective finishes with the filter it published. bind hands that filter
                    // to a continuation that ignores it and runs the attack against the same
                    // world.
                    var objective = FuncConvert.FromFunc<World, Script>(world => Behavior.StateMachine.Detail.bind(
                        FuncConvert.FromFunc<DomainTypes.UIFilter, FSharpFunc<World, Script>>(_ => attack),
                        ShowObjective<World, ScriptState>("Destroy the spawners").Invoke(new DomainTypes.UIFilter()), world));
                    // The camera step, including its wait, must finish before the objective is
                    // shown.
                    var steps = Behavior.StateMachine.Detail.combine<World, ScriptState, GlobalEffect, FUnit>(new DelayedStep<World, ScriptState>(new LerpCameraThenWait<World, ScriptState>(attackAt)), objective);
                    // Every call of the wrapped function returns the same steps value built above.
                    return new DelayedSequence<World, ScriptState>(FuncConvert.FromFunc<FUnit, FSharpFunc<World, Script>>(_ => steps));
                }
            };
        }
    }
}
