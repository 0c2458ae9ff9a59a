/*
 * Checks that level factories produce playable worlds, and that spawners, the spawner watch, the
 * tutorial script and the state-machine combinators behave as the levels rely on. Load feeds each
 * factory a resource manager and a fixed seed, so unit placement repeats from run to run. Step
 * advances a waiting script by one time slice. A Wait case means the script is still running, a
 * Value case means it has finished, and effects are compared in emission order.
 */
using System.Linq;
using Microsoft.FSharp.Collections;
using Telnobex.Presentation;
using Telnobex.Unit;
using Xunit;
using static Telnobex.Geometry.DomainTypes;
using DomainTypes = Telnobex.Game.DomainTypes;
using Script = Telnobex.Behavior.DomainTypes.StateMachine<Microsoft.FSharp.Core.Unit, Telnobex.ScriptState, Telnobex.GlobalEffect>;
using Detail = Telnobex.Behavior.StateMachine.Detail;

namespace Telnobex.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Curried like a level factory: resources first, then randomness. Seed 5 makes the layouts
        /// deterministic.
        /// </summary>
        static World Load(Microsoft.FSharp.Core.FSharpFunc<Presentation.DomainTypes.IResourceManager, Microsoft.FSharp.Core.FSharpFunc<Common.DomainTypes.IRandom, World>> factory) =>
            factory.Invoke(new ResourceManager(null)).Invoke(new Common.DomainTypes.SeededRandom(5));

        /// <summary>
        /// Only valid on a running script: a finished Value fails the cast and the test fails with
        /// it.
        /// </summary>
        static Script Step(Script script, double dt) => ((Script.Wait)script).next.Invoke(new ScriptState(dt));

        [Fact]
        public void EveryLevelBuildsAWorldFromItsModel()
        {
            var range = Load(Levels.worldFactories["shootingrange"]);
            // The shooting range places its friendly marines 50 apart around (200,200) and one
            // dummy at (200,275).
            Assert.Equal(new[] { vec(150, 200), vec(200, 200), vec(250, 200) }, range.Units.Where(Levels.UnitFilter.Instance.Invoke).Select(u => u.Pos));
            Assert.Equal(vec(200, 275), range.Units.OfType<Dummy>().Single().Pos);
            foreach (var level in Levels.All)
            {
                var world = Load(level.Value);
                // Every level in All needs exactly three friendly marines, at least one spawner or
                // enemy marine, and every unit on traversable ground.
                Assert.Equal(3, world.Units.Count(Levels.UnitFilter.Instance.Invoke));
                Assert.Contains(world.Units, u => u is Spawner || u is Marine.Shell { team: DomainTypes.Team.Enemy });
                Assert.All(world.Units, u => Assert.True(Environment.WorldMap.traversable.Invoke(u.Pos).Invoke(world.Map)));
            }
        }

        [Fact]
        public void ASpawnerSendsASquadEveryInterval()
        {
            var world = UnitTests.NewWorld();
            world.Add(new Spawner(world, vec(200, 200)));
            // After 9.5 seconds only the spawner exists. The extra 0.5 brings the total to 10, and
            // the units that then appear are checked by their offsets from the spawner, in the
            // order they were added.
            UnitTests.Frame(world, 9.5);
            Assert.Single(world.Units);
            UnitTests.Frame(world, 0.5);
            var offsets = world.Units.Skip(1).Select(u => u.Pos - vec(200, 200));
            Assert.Equal(new[] { vec(40, 60), vec(60, -20), vec(-80, 0), vec(20, 0), vec(-20, -20), vec(20, -20), vec(0, -20), vec(0, 20) }, offsets);
        }

        [Fact]
        public void SpawnerWatchWaitsUntilNoSpawnerIsLeft()
        {
            var script = new Levels.DelayedScript(Levels.SpawnerWatch.Instance);
            var world = UnitTests.NewWorld();
            // With no spawner in the world, the watch finishes at once.
            Assert.IsType<Script.Value>(script.Invoke(world));
            var spawner = new Spawner(world, vec(200, 200));
            world.Add(spawner);
            var running = Step(script.Invoke(world), 1);
            Assert.IsType<Script.Wait>(running);
            spawner.Dead = true;
            // A frame is run after the spawner is marked dead; only then is the watch expected to
            // finish on its next step.
            UnitTests.Frame(world, 0);
            Assert.IsType<Script.Value>(Step(running, 1));
        }

        [Fact]
        public void TheTutorialMovesTheCameraShowsTheObjectiveAndAttacks()
        {
            var world = Load(Levels.All["tutorial"]);
            // Four updates of 0.25 cover one second, and their effects are collected in order.
            var effects = Enumerable.Range(0, 4).SelectMany(_ => world.Update(new Context(0.25, UnitTests.Random))).ToList();
            Assert.Equal(new[] { typeof(GlobalEffect.LerpCamera), typeof(GlobalEffect.Objective), typeof(GlobalEffect.Attack) }, effects.Select(e => e.GetType()));
            Assert.Equal("Destroy the spawners", ((GlobalEffect.Objective)effects[1]).filter.objective);
            var pos = ((GlobalEffect.Attack)effects[2]).pos;
            var squad = new Levels.SquadSequence(world, pos, 0, null).ToList();
            Assert.Equal(Levels.squadSize, squad.Count);
            // The attack position must yield squadSize units, each on traversable ground and
            // within 30 of it.
            Assert.All(squad, u => Assert.True(Environment.WorldMap.traversable.Invoke(u.Pos).Invoke(world.Map) && Marine.Shell.distance(u.Pos, pos) <= 30));
        }

        [Fact]
        public void StateMachinesWaitTheirTimeAndKeepEffectsInOrder()
        {
            var wait = Behavior.StateMachine.waitFor<object, ScriptState, GlobalEffect>(1).Invoke(null);
            // A 1-second wait is still waiting after 0.8; one more 0.4 step, 1.2 in total,
            // finishes it.
            Assert.IsType<Script.Wait>(Step(Step(wait, 0.4), 0.4));
            Assert.IsType<Script.Value>(Step(Step(Step(wait, 0.4), 0.4), 0.4));

            var first = new Levels.EmitEffect<object, ScriptState>(GlobalEffect.Reset);
            var second = new Levels.EmitEffect<object, ScriptState>(GlobalEffect.Exit);
            // Neither step waits, so bind finishes at once, with the first step's effect before
            // the second's.
            var bound = Detail.bind(Microsoft.FSharp.Core.FuncConvert.FromFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.FSharpFunc<object, Script>>(_ => second), first, null);
            Assert.Equal(new[] { GlobalEffect.Reset, GlobalEffect.Exit }, bound.effects);
            // The wait splits the effects: Reset comes out at once, and Exit only after stepping
            // 0.5.
            var waited = Detail.combine(first, Detail.combine(Behavior.StateMachine.waitFor<object, ScriptState, GlobalEffect>(0.5), second)).Invoke(null);
            Assert.Equal(new[] { GlobalEffect.Reset }, waited.effects);
            Assert.Equal(new[] { GlobalEffect.Exit }, Step(waited, 0.5).effects);
        }
    }
}
