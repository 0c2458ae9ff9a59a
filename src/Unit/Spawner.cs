/*
 * A stationary enemy building whose step counts a timer down by the frame time. When the timer
 * runs out, the step resets it and adds every unit of a Levels.FixedPositionSquad placed at the
 * building's own position to the world. Render draws one enemy-coloured sprite.
 */
using System;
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
    /// <summary>
    /// An enemy building that sends out a squad every interval seconds.
    /// </summary>
    [Serializable]
    public class Spawner : DomainTypes.IUnit
    {
        internal const double interval = 10;

        internal World world;
        internal Texture2D texture;
        /// <summary>
        /// The timer starts full, so the first squad comes after interval seconds of frames.
        /// </summary>
        internal double timer = interval;

        public Spawner(World world, Vec pos)
        {
            this.world = world;
            texture = world.Resources.Texture("spawner");
            Pos = pos;
            Radius = 25;
            Health = 200;
        }

        public override FSharpFunc<FUnit, FUnit> Update(DomainTypes.IContext ctx) => FuncConvert.FromFunc<FUnit, FUnit>(_ =>
        {
            timer -= ctx.Dt;
            if (timer <= 0)
            {
                // The timer is reset rather than increased, so one frame with dt 25 spawns a
                // single squad, not two.
                timer = interval;
                // The cast needs the context to be a Unit.Context, which is what World.Update
                // passes on.
                foreach (var unit in new Levels.FixedPositionSquad(world, (Context)ctx, Pos, 0, null))
                {
                    // Added units were not in the list World stepped this frame, so they first act
                    // next frame.
                    world.Add(unit);
                }
            }
            return null;
        });

        public override void Render(Renderer renderer, Common.DomainTypes.Settings _settings, DomainTypes.Selection _selection, float depth)
        {
            var target = SpriteTarget.NewWorld((Pos, Geometry.Vec.xy(Radius * 2.0)));
            // Layer 0.4 plus depth, below the 0.45 that marines use.
            renderer.sprites.Add(new Sprite(target, 0.0, Color.enemy, 0.4f + depth, SpriteImage.NewTexture(texture)));
        }
    }
}
