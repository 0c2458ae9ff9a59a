/*
 * Unit tests that run whole frames through World.Update on a map built from the Test-Corner model.
 * They check marine targeting and cooldown, and that a homing BoundProjectile damages once on
 * arrival and then leaves. They also check that a straight Projectile flies until it is off the
 * floor, which sprite each unit draws, and that static units stay put.
 */
using System.Linq;
using Microsoft.FSharp.Core;
using Telnobex.Presentation;
using Telnobex.Unit;
using Xunit;
using static Telnobex.Geometry.DomainTypes;
using DomainTypes = Telnobex.Game.DomainTypes;

namespace Telnobex.Tests
{
    public class UnitTests
    {
        /// <summary>
        /// One SeededRandom is shared by every map and context the tests build, so its state
        /// carries from one call to the next.
        /// </summary>
        internal static readonly Common.DomainTypes.SeededRandom Random = new Common.DomainTypes.SeededRandom(1);

        /// <summary>
        /// An empty world on the "Test-Corner" map: its first chunk covers (0,0) to (400,400).
        /// </summary>
        internal static World NewWorld()
        {
            var resources = new ResourceManager(null);
            return new World(resources, Environment.WorldMap.fromMeshes.Invoke(Random).Invoke(true).Invoke(resources.Model("Test-Corner")));
        }

        /// <summary>
        /// A fresh Context each frame starts with no effects.
        /// </summary>
        internal static void Frame(World world, double dt) => world.Update(new Context(dt, Random));

        static BoundProjectile BoundTo(DomainTypes.IUnit target, Vec from) => new BoundProjectile
        {
            target = target, speed = 100, damage = 60, Radius = 3,
            core = FSharpOption<BoundProjectileModule.Core>.Some(new BoundProjectileModule.Core(from, target, 100))
        };

        [Fact]
        public void MarinesFireAtOpponentsInRangeAfterTheirCooldown()
        {
            var world = NewWorld();
            var friend = new Marine.Shell(world, vec(200, 200), DomainTypes.Team.Friendly);
            var enemy = new Marine.Shell(world, vec(300, 200), DomainTypes.Team.Enemy);
            world.Add(friend);
            world.Add(enemy);
            // The cooldown of 1 drops to 0.5, so nobody fires yet.
            Frame(world, 0.5);
            Assert.Equal(2, world.Units.Length);
            Frame(world, 0.5);
            var targets = world.Units.OfType<BoundProjectile>().Select(p => p.target).ToList();
            // Both marines fire on the second frame, the friend first since steps run in world
            // order, and each targets the other.
            Assert.Equal(new DomainTypes.IUnit[] { enemy, friend }, targets);

            var range = NewWorld();
            range.Add(new Marine.Shell(range, vec(200, 200), DomainTypes.Team.Friendly));
            range.Add(new Marine.Shell(range, vec(250, 200), DomainTypes.Team.Friendly));
            range.Add(new Dummy(range, vec(200, 275)));
            // The dummy is 75 and about 90 away, both in range, and the two friendly marines
            // ignore each other.
            Frame(range, 1);
            var shots = range.Units.OfType<Projectile>().ToList();
            Assert.Equal(2, shots.Count);
            // The first marine's shot points straight along the y axis: Atan2(75, 0).
            Assert.Equal(System.Math.PI / 2, shots[0].heading, 6);
        }

        [Fact]
        public void BoundProjectilesDamageOnceOnArrivalAndTheDeadLeave()
        {
            var world = NewWorld();
            var enemy = new Marine.Shell(world, vec(200, 200), DomainTypes.Team.Enemy);
            world.Add(enemy);
            world.Add(BoundTo(enemy, vec(200, 260)));
            // The step of 100 × 0.5 = 50 is short of the 60 still to go, so the core moves to
            // (200,210).
            Frame(world, 0.5);
            Assert.Equal(100, enemy.Health);
            Assert.Equal(vec(200, 210), world.Units.OfType<BoundProjectile>().Single().core.Value.position);
            // Over these frames the last 10 is covered, the projectile is gone and the damage has
            // landed once: 100 − 60 = 40.
            Frame(world, 0.5);
            Frame(world, 0.5);
            Assert.Equal(40, enemy.Health);
            Assert.Equal(new DomainTypes.IUnit[] { enemy }, world.Units);
            world.Add(BoundTo(enemy, vec(200, 210)));
            // A second hit takes health from 40 to −20, so the marine is marked dead and both
            // units are removed.
            Frame(world, 0.5);
            Assert.Empty(world.Units);
        }

        [Fact]
        public void ProjectilesFlyStraightUntilAWall()
        {
            var world = NewWorld();
            var shot = new Projectile { world = world, heading = System.Math.PI, speed = 100, Pos = vec(200, 200), Radius = 3 };
            world.Add(shot);
            Frame(world, 0.5);
            // Heading π moves left: 100 × 0.5 = 50 from x 200.
            Assert.Equal(150, shot.Pos.x, 6);
            Assert.Equal(200, shot.Pos.y, 6);
            // A further 150 brings x to 0, off the floor, so Fly marks the shot dead and it leaves
            // in the same frame.
            Frame(world, 1.5);
            Assert.Empty(world.Units);
        }

        [Fact]
        public void EachUnitDrawsOneSprite()
        {
            var world = NewWorld();
            var renderer = new Renderer();
            var units = new DomainTypes.IUnit[]
            {
                new Dummy(world, vec(1, 1)),
                new MineralField { world = world, Pos = vec(2, 2) },
                new Projectile { world = world, heading = 1, Pos = vec(3, 3) },
                BoundTo(new Dummy(world, vec(50, 4)), vec(4, 4)),
                new BoundProjectile { target = new Dummy(world, vec(5, 5)) }
            };
            foreach (var unit in units)
            {
                unit.Render(renderer, new Common.DomainTypes.Settings(), new DomainTypes.Selection(), 0.01f);
            }
            // There are four expected entries for five units; the last unit is a bound projectile
            // made with only a target. Depth 0.01 is added to each layer.
            Assert.Equal(new[] { System.Math.PI, 0, 1, 0 }, renderer.sprites.Select(s => s.angle));
            Assert.Equal(new[] { Color.neutral, Color.minerals, Color.projectile, Color.projectile }, renderer.sprites.Select(s => s.color));
            Assert.Equal(new[] { 0.5f, 0.5f, 0.51f, 0.51f }, renderer.sprites.Select(s => s.layer));
        }

        [Fact]
        public void StaticUnitsStayInPlace()
        {
            var world = NewWorld();
            var dummy = new Dummy(world, vec(200, 275));
            var field = new MineralField { world = world, Pos = vec(100, 100) };
            world.Add(dummy);
            world.Add(field);
            for (var i = 0; i < 5; i++)
            {
                // With no marine present, nothing fires at the dummy or the field.
                Frame(world, 1);
            }
            Assert.Equal(new DomainTypes.IUnit[] { dummy, field }, world.Units);
            Assert.Equal(vec(200, 275), dummy.Pos);
            Assert.Equal(vec(100, 100), field.Pos);
        }
    }
}
