using System;
using Microsoft.FSharp.Core;
using DomainTypes = Telnobex.Game.DomainTypes;
using Vec = Telnobex.Geometry.DomainTypes.Vec;
using Core = Telnobex.Unit.BoundProjectileModule.Core;
using FUnit = Microsoft.FSharp.Core.Unit;

namespace Telnobex.Unit
{
    /// <summary>
    /// The closures of the unit classes.
    /// </summary>
    internal static class Closures
    {
        internal static class OfProjectile
        {
            /// <summary>
            /// A projectile's frame: it moves along its heading and is done once off walkable ground.
            /// </summary>
            internal sealed class Fly : FSharpFunc<FUnit, FUnit>
            {
                public Projectile projectile;
                public DomainTypes.IContext ctx;

                internal Fly(Projectile projectile, DomainTypes.IContext ctx)
                {
                    this.projectile = projectile;
                    this.ctx = ctx;
                }

                public override FUnit Invoke(FUnit unitVar)
                {
                    var step = new Vec(Math.Cos(projectile.heading), Math.Sin(projectile.heading)) * (projectile.speed * ctx.Dt);
                    projectile.Pos = projectile.Pos + step;
                    projectile.Dead = !Environment.WorldMap.traversable.Invoke(projectile.Pos).Invoke(projectile.world.Map);
                    return null;
                }
            }
        }

        internal static class OfStaticUnit
        {
            /// <summary>
            /// The frame of a unit that never changes.
            /// </summary>
            internal sealed class NoChange : FSharpFunc<FUnit, FUnit>
            {
                internal static readonly NoChange Instance = new NoChange();

                public override FUnit Invoke(FUnit unitVar) => null;
            }
        }

        internal static class OfBoundProjectile
        {
            /// <summary>
            /// The core moved to a new position.
            /// </summary>
            internal sealed class MoveTo : FSharpFunc<Core, Core>
            {
                public Vec value;

                internal MoveTo(Vec value)
                {
                    this.value = value;
                }

                public override Core Invoke(Core core) => new Core(value, core.target, core.speed) { offset = core.offset };
            }

            /// <summary>
            /// One step of speed * dt toward the target; None once the step reaches it.
            /// </summary>
            internal sealed class StepTowardTarget : FSharpFunc<Core, FSharpOption<Core>>
            {
                public double dt;

                internal StepTowardTarget(double dt)
                {
                    this.dt = dt;
                }

                public override FSharpOption<Core> Invoke(Core core)
                {
                    var toTarget = core.target.Pos - core.position;
                    var distance = Marine.Shell.distance(core.target.Pos, core.position);
                    if (distance <= core.speed * dt)
                    {
                        return null;
                    }
                    core.position = core.position + toTarget * (core.speed * dt / distance);
                    return FSharpOption<Core>.Some(core);
                }
            }

            /// <summary>
            /// Draws the projectile off its line by the random amount offset.
            /// </summary>
            internal sealed class SetOffset : FSharpFunc<Core, FUnit>
            {
                public BoundProjectile projectile;
                public DomainTypes.IContext ctx;
                public double offset;

                internal SetOffset(BoundProjectile projectile, DomainTypes.IContext ctx, double offset)
                {
                    this.projectile = projectile;
                    this.ctx = ctx;
                    this.offset = offset;
                }

                public override FUnit Invoke(Core core)
                {
                    core.offset = offset * projectile.Radius;
                    return null;
                }
            }

            /// <summary>
            /// Applies the new core; without one the projectile has arrived and is done.
            /// </summary>
            internal sealed class ApplyStep : FSharpFunc<FUnit, FUnit>
            {
                public BoundProjectile projectile;
                public FSharpOption<Core> next;

                internal ApplyStep(BoundProjectile projectile, FSharpOption<Core> next)
                {
                    this.projectile = projectile;
                    this.next = next;
                }

                public override FUnit Invoke(FUnit unitVar)
                {
                    projectile.core = next;
                    projectile.Dead = next == null;
                    return null;
                }
            }

            internal sealed class Angle
            {
                /// <summary>
                /// The angle of a vector.
                /// </summary>
                internal static readonly FSharpFunc<Vec, double> ofVector = FuncConvert.FromFunc<Vec, double>(v => Math.Atan2(v.y, v.x));
            }

            internal sealed class Direction
            {
                /// <summary>
                /// The direction from the core to its target, None when they meet.
                /// </summary>
                internal static readonly FSharpFunc<Core, FSharpOption<Vec>> toTarget = FuncConvert.FromFunc<Core, FSharpOption<Vec>>(core =>
                    core.target.Pos == core.position ? null : FSharpOption<Vec>.Some(core.target.Pos - core.position));
            }
        }
    }
}
