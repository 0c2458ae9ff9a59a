/*
 * A stationary marine picks the nearest living opponent in range when Update is called. The
 * returned step then counts the cooldown down and, once it is spent and a target exists, adds a
 * shot to the world. A Dummy target gets a straight Projectile aimed along the current line to it;
 * any other target gets a BoundProjectile that carries the damage and follows the target. Choosing
 * in Update and acting in the step lets the world gather every unit's choice before any of them
 * changes it.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.Xna.Framework.Graphics;
using DomainTypes = Telnobex.Game.DomainTypes;
using Vec = Telnobex.Geometry.DomainTypes.Vec;
using Sprite = Telnobex.Presentation.DomainTypes.Sprite;
using SpriteTarget = Telnobex.Presentation.DomainTypes.SpriteTarget;
using SpriteImage = Telnobex.Presentation.DomainTypes.SpriteImage;
using Color = Telnobex.Presentation.Color;
using Renderer = Telnobex.Presentation.Renderer;
using FUnit = Microsoft.FSharp.Core.Unit;

namespace Telnobex.Unit
{
    public static class Marine
    {
        /// <summary>
        /// Range is in the same world units as distance, cooldownTime is seconds between shots, and
        /// projectileSpeed is units per second.
        /// </summary>
        internal const double range = 300;
        internal const double cooldownTime = 1;
        internal const double projectileSpeed = 300;
        /// <summary>
        /// Only the BoundProjectile gets this damage; the straight Projectile is built without it.
        /// </summary>
        internal const int damage = 10;

        /// <summary>
        /// A marine standing its ground: it fires at the nearest opponent in range once its cooldown
        /// has passed.
        /// </summary>
        [Serializable]
        public class Shell : DomainTypes.IUnit
        {
            internal DomainTypes.IWorld world;
            internal DomainTypes.Team team;
            internal Texture2D texture;
            /// <summary>
            /// Starting full delays the first shot by cooldownTime: with frames of 0.5 it reaches 0
            /// on the second frame and fires.
            /// </summary>
            internal double cooldown = cooldownTime;

            public Shell(DomainTypes.IWorld world, Vec pos, DomainTypes.Team team)
            {
                this.world = world;
                this.team = team;
                texture = world.Resources.Texture("marine");
                Pos = pos;
                Radius = 10;
                Health = 100;
            }

            /// <summary>
            /// Friendly marines fight enemy marines, spawners and dummies; enemy marines fight
            /// friendly marines.
            /// </summary>
            internal bool opposes(DomainTypes.IUnit unit) =>
                team == DomainTypes.Team.Friendly
                    ? (unit is Shell enemy && enemy.team == DomainTypes.Team.Enemy) || unit is Spawner || unit is Dummy
                    : unit is Shell friend && friend.team == DomainTypes.Team.Friendly;

            internal static double distance(Vec a, Vec b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

            public override FSharpFunc<FUnit, FUnit> Update(DomainTypes.IContext ctx)
            {
                // Dead units are skipped and the range check includes its boundary. OrderBy is
                // stable, so ties in distance keep world order. The result is null when no
                // opponent is in range.
                var target = world.Units.Where(unit => !unit.Dead && opposes(unit) && distance(unit.Pos, Pos) <= range)
                    .OrderBy(unit => distance(unit.Pos, Pos)).FirstOrDefault();
                return FuncConvert.FromFunc<FUnit, FUnit>(_ =>
                {
                    // With no target the cooldown keeps falling below zero, so the marine fires on
                    // the first frame a target appears. Firing resets it to exactly cooldownTime
                    // and drops any overshoot.
                    cooldown -= ctx.Dt;
                    if (cooldown <= 0 && target != null)
                    {
                        cooldown = cooldownTime;
                        // A marine at (200,200) and a dummy at (200,275) give shot (0,75) and
                        // heading Atan2(75,0) = π/2.
                        var shot = target.Pos - Pos;
                        world.Add(target is Dummy
                            ? new Projectile { world = world, texture = texture, heading = Math.Atan2(shot.y, shot.x), speed = projectileSpeed, Pos = Pos, Radius = 3 }
                            : new BoundProjectile { target = target, speed = projectileSpeed, damage = damage, texture = texture, Radius = 3,
                                core = FSharpOption<BoundProjectileModule.Core>.Some(new BoundProjectileModule.Core(Pos, target, projectileSpeed)) });
                    }
                    return null;
                });
            }

            public override void Render(Renderer renderer, Common.DomainTypes.Settings _settings, DomainTypes.Selection _selection, float depth)
            {
                // The sprite is a square of side 2 × Radius at Pos, unrotated, on layer 0.45 plus
                // depth.
                var target = SpriteTarget.NewWorld((Pos, Geometry.Vec.xy(Radius * 2.0)));
                var color = team == DomainTypes.Team.Friendly ? Color.friendly : Color.enemy;
                renderer.sprites.Add(new Sprite(target, 0.0, color, 0.45f + depth, SpriteImage.NewTexture(texture)));
            }
        }
    }
}
