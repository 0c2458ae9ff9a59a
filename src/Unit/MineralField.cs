/*
 * Holds a stationary mineral field that stores an amount and draws one minerals-coloured sprite at
 * its position on each Render call. Position is a plain field behind Pos, and Update returns a
 * step that changes nothing, so the field only moves when Pos is set from outside.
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
    /// Mineral field unit with a stored amount. Its update step is the shared static function
    /// Closures.OfStaticUnit.NoChange.
    /// </summary>
    [Serializable]
    public class MineralField : DomainTypes.IUnit
    {
        internal DomainTypes.IWorld world;

        internal Texture2D texture;

        internal int amount;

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
            // The shared NoChange instance captures neither this nor ctx, so the step cannot
            // change this field's state.
            return Closures.OfStaticUnit.NoChange.Instance;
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
            SpriteTarget target;
            SpriteImage image;
            var sprites = renderer.sprites;
            // Pos is read once into a local, and the sprite is sized from Radius as a diameter, so
            // Radius 20 gives 40 by 40.
            var pos = Pos;
            {
                target = SpriteTarget.NewWorld(new System.ValueTuple<Geometry.DomainTypes.Vec, Geometry.DomainTypes.Vec>(pos, Geometry.Vec.xy(Radius * 2.0)));
                // Angle 0 draws the texture unrotated, unlike Dummy's half turn.
                var angle = 0.0;
                var color = Color.minerals;
                // Same 0.49 layer offset as Dummy, below projectiles at 0.5.
                float layer = 0.49f + depth;
                image = SpriteImage.NewTexture(texture);
                var item = new Sprite(target, angle, color, layer, image);
                sprites.Add(item);
            }
        }
    }
}
