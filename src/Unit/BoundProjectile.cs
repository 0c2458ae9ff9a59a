/*
 * Moves a projectile toward a fixed target unit and deals damage when its step yields None. All
 * movement state lives in the optional core: setting Pos, stepping in Update and computing the
 * sprite angle all map or bind over it. A None core therefore leaves position unchanged, skips the
 * offset and hides the sprite.
 */
using System;
using Microsoft.FSharp.Core;
using DomainTypes = Telnobex.Game.DomainTypes;
using Common = Telnobex.Common;
using Microsoft.Xna.Framework.Graphics;
using Geometry = Telnobex.Geometry;
using Vec = Telnobex.Geometry.DomainTypes.Vec;
using Presentation = Telnobex.Presentation;
using Sprite = Telnobex.Presentation.DomainTypes.Sprite;
using SpriteTarget = Telnobex.Presentation.DomainTypes.SpriteTarget;
using SpriteImage = Telnobex.Presentation.DomainTypes.SpriteImage;
using Color = Telnobex.Presentation.Color;
using Renderer = Telnobex.Presentation.Renderer;

namespace Telnobex.Unit
{
    [Serializable]
    public class BoundProjectile : DomainTypes.IUnit
    {
        internal DomainTypes.IUnit target;

        internal double speed;

        internal int damage;

        internal Texture2D texture;

        /// <summary>
        /// F# option, where None is represented as null, which Update and Render test directly.
        /// </summary>
        internal FSharpOption<BoundProjectileModule.Core> core;

        public override Vec Pos
        {
            set
            {
                // OptionModule.Map keeps None as None, so moving a projectile whose core is gone
                // has no effect.
                core = Microsoft.FSharp.Core.OptionModule.Map<BoundProjectileModule.Core, BoundProjectileModule.Core>(new Closures.OfBoundProjectile.MoveTo(value), core);
            }
        }

        public override FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> Update(DomainTypes.IContext ctx)
        {
            var next = Microsoft.FSharp.Core.OptionModule.Bind<BoundProjectileModule.Core, BoundProjectileModule.Core>(new Closures.OfBoundProjectile.StepTowardTarget(ctx.Dt), core);
            if (next == null)
            {
                // Damage is yielded on every Update where the step gives None. Whether this
                // repeats depends on the returned step, which receives next.
                ctx.Yield(DomainTypes.Effect.NewDamage(target, damage));
            }
            // Centres the random draw: a draw of 0.8 gives an offset of 0.3.
            double offset = ctx.Random.Float() - 0.5;
            // This runs on the pre-step core, because the new state next is only applied by the
            // returned step.
            Microsoft.FSharp.Core.OptionModule.Iterate<BoundProjectileModule.Core>(new Closures.OfBoundProjectile.SetOffset(this, ctx, offset), core);
            // Passes next to the returned step rather than assigning core here.
            return new Closures.OfBoundProjectile.ApplyStep(this, next);
        }

        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
        {
            1,
            1,
            1,
            1
        })]
        public override void Render(Renderer renderer, Common.DomainTypes.Settings _settings, DomainTypes.Selection _selection, float depth)
        {
            // rotation is None when core is None or when Direction.toTarget gives None, and either
            // case skips drawing.
            var angle = rotation();
            if (core != null && angle != null)
            {
                // Sprite size is the diameter on both axes, so Radius 5 gives a 10 by 10 sprite at
                // the core's visual position.
                SpriteTarget target = SpriteTarget.NewWorld(new System.ValueTuple<Geometry.DomainTypes.Vec, Geometry.DomainTypes.Vec>(BoundProjectileModule.visualPos(core.Value), Geometry.Vec.xy(Radius * 2.0)));
                // Layer 0.5 plus depth sits just above the 0.49 plus depth used by Dummy and
                // MineralField.
                renderer.sprites.Add(new Sprite(target, angle.Value, Color.projectile, 0.5f + depth, SpriteImage.NewTexture(texture)));
            }
        }

        /// <summary>
        /// Chains two option steps, core to direction vector via Bind and then vector to angle via
        /// Map; a None at either stage yields None.
        /// </summary>
        internal FSharpOption<double> rotation()
        {
            return Microsoft.FSharp.Core.OptionModule.Map<Geometry.DomainTypes.Vec, double>(Closures.OfBoundProjectile.Angle.ofVector, Microsoft.FSharp.Core.OptionModule.Bind<BoundProjectileModule.Core, Geometry.DomainTypes.Vec>(Closures.OfBoundProjectile.Direction.toTarget, core));
        }
    }
}
