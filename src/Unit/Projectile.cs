/*
 * Carries a projectile's heading, speed and position. Update hands this unit and the frame's
 * context to a new Fly step, and Render draws the texture rotated by heading.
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
    public class Projectile : DomainTypes.IUnit
    {
        internal DomainTypes.IWorld world;

        internal Texture2D texture;

        /// <summary>
        /// Used directly as the sprite rotation in Render, so it is an angle in the same unit
        /// Sprite expects.
        /// </summary>
        internal double heading;

        internal double speed;

        internal Vec position;

        public override Vec Pos
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        public override FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> Update(DomainTypes.IContext ctx)
        {
            // Unlike the static units, a new Fly object is allocated on every call because it
            // captures this and ctx.
            return new Closures.OfProjectile.Fly(this, ctx);
        }

        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
        {
            1,
            1,
            1,
            1
        })]
        public override void Render(Renderer renderer, Common.DomainTypes.Settings settings, DomainTypes.Selection _selection, float depth)
        {
            SpriteTarget target;
            SpriteImage image;
            var sprites = renderer.sprites;
            var pos = Pos;
            {
                // Sprite size is twice Radius on both axes, so Radius 4 gives an 8 by 8 sprite.
                target = SpriteTarget.NewWorld(new System.ValueTuple<Geometry.DomainTypes.Vec, Geometry.DomainTypes.Vec>(pos, Geometry.Vec.xy(Radius * 2.0)));
                var angle = heading;
                var color = Color.projectile;
                // Shares BoundProjectile's 0.5 offset and is drawn above Dummy and MineralField,
                // which use 0.49 at equal depth.
                float layer = 0.5f + depth;
                image = SpriteImage.NewTexture(texture);
                var item = new Sprite(target, angle, color, layer, image);
                sprites.Add(item);
            }
        }
    }
}
