/*
 * Places a fixed, unmoving unit that draws a neutral-coloured texture at its position. The
 * constructor reads the texture and fixes Radius at 15, Update never changes anything, and Render
 * draws one sprite per call.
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
    /// <summary>
    /// Static dummy unit with no world reference. Its update step is the shared function
    /// Closures.OfStaticUnit.NoChange.
    /// </summary>
    [Serializable]
    public class Dummy : DomainTypes.IUnit
    {
        internal Texture2D texture;

        internal Vec position;

        /// <summary>
        /// Only world.Resources is used, to load the texture once; the world itself is not stored.
        /// </summary>
        public Dummy(DomainTypes.IWorld world, Vec pos)
        {
            texture = world.Resources.Texture("dummy");
            position = pos;
            // Radius 15 makes the drawn sprite 30 by 30 world units, since Render uses twice the
            // radius.
            Radius = 15;
        }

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
            // Returns one shared instance, so each update allocates nothing and ignores ctx.
            return Closures.OfStaticUnit.NoChange.Instance;
        }

        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
        {
            1,
            1,
            1,
            1
        })]
        public override void Render(Renderer renderer, Common.DomainTypes.Settings _settings, DomainTypes.Selection selection, float depth)
        {
            SpriteTarget target;
            double radian;
            SpriteImage image;
            var sprites = renderer.sprites;
            {
                target = SpriteTarget.NewWorld(new System.ValueTuple<Geometry.DomainTypes.Vec, Geometry.DomainTypes.Vec>(Pos, Geometry.Vec.xy(Radius * 2.0)));
                // global:: is needed because the alias Common in this file names Telnobex.Common;
                // the angle is a half turn.
                radian = global::Common.Pi;
                var color = Color.neutral;
                // 0.49 plus depth places this sprite just below projectiles drawn at 0.5 plus
                // depth.
                float layer = 0.49f + depth;
                image = SpriteImage.NewTexture(texture);
                var item = new Sprite(target, radian, color, layer, image);
                sprites.Add(item);
            }
        }
    }
}
