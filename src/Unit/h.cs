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
    internal static class h
    {
        internal static class vf
        {
            /// <summary>
            /// A projectile's frame: it moves along its heading and is done once off walkable ground.
            /// </summary>
            internal sealed class vg : FSharpFunc<FUnit, FUnit>
            {
                public Projectile projectile;
                public DomainTypes.IContext ctx;

                internal vg(Projectile projectile, DomainTypes.IContext ctx)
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

        internal static class ya
        {
            /// <summary>
            /// The frame of a unit that never changes.
            /// </summary>
            internal sealed class yb : FSharpFunc<FUnit, FUnit>
            {
                internal static readonly yb bmb = new yb();

                public override FUnit Invoke(FUnit unitVar) => null;
            }
        }

        internal static class yc
        {
            internal static class yd
            {
                internal static readonly FSharpFunc<FUnit, FUnit> bmc = ya.yb.bmb;
            }
        }

        internal static class yf
        {
            /// <summary>
            /// The core moved to a new position.
            /// </summary>
            internal sealed class yg : FSharpFunc<Core, Core>
            {
                public Vec value;

                internal yg(Vec value)
                {
                    this.value = value;
                }

                public override Core Invoke(Core core) => new Core(value, core.target, core.speed) { offset = core.offset };
            }

            /// <summary>
            /// One step of speed * dt toward the target; None once the step reaches it.
            /// </summary>
            internal sealed class yh : FSharpFunc<Core, FSharpOption<Core>>
            {
                public double dt;

                internal yh(double dt)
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
            /// Draws the projectile off its line by the random amount a.
            /// </summary>
            internal sealed class yi : FSharpFunc<Core, FUnit>
            {
                public BoundProjectile projectile;
                public DomainTypes.IContext ctx;
                public double a;

                internal yi(BoundProjectile projectile, DomainTypes.IContext ctx, double a)
                {
                    this.projectile = projectile;
                    this.ctx = ctx;
                    this.a = a;
                }

                public override FUnit Invoke(Core core)
                {
                    core.offset = a * projectile.Radius;
                    return null;
                }
            }

            /// <summary>
            /// Applies the new core; without one the projectile has arrived and is done.
            /// </summary>
            internal sealed class yj : FSharpFunc<FUnit, FUnit>
            {
                public BoundProjectile projectile;
                public FSharpOption<Core> b;

                internal yj(BoundProjectile projectile, FSharpOption<Core> b)
                {
                    this.projectile = projectile;
                    this.b = b;
                }

                public override FUnit Invoke(FUnit unitVar)
                {
                    projectile.core = b;
                    projectile.Dead = b == null;
                    return null;
                }
            }

            internal sealed class yk
            {
                /// <summary>
                /// The angle of a vector.
                /// </summary>
                internal static readonly FSharpFunc<Vec, double> bmj = FuncConvert.FromFunc<Vec, double>(v => Math.Atan2(v.y, v.x));
            }

            internal sealed class yl
            {
                /// <summary>
                /// The direction from the core to its target, None when they meet.
                /// </summary>
                internal static readonly FSharpFunc<Core, FSharpOption<Vec>> bmk = FuncConvert.FromFunc<Core, FSharpOption<Vec>>(core =>
                    core.target.Pos == core.position ? null : FSharpOption<Vec>.Some(core.target.Pos - core.position));
            }
        }
    }
}
