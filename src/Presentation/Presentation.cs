/*
 * Turns sprite descriptions into SpriteBatch calls and loads the game's resources. Callers add
 * Sprite values to the Renderer's list during a frame. Draw then draws each one relative to the
 * camera and empties the list. The resource manager reads every model file once, at construction,
 * and hands back one texture whatever name is asked for.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Telnobex.Geometry.DomainTypes;

namespace Telnobex.Presentation
{
    public static class DomainTypes
    {
        public sealed class Sprite
        {
            public readonly SpriteTarget target;
            /// <summary>
            /// Passed straight to SpriteBatch.Draw as the rotation about the sprite's centre, so it
            /// is in radians.
            /// </summary>
            public readonly double angle;
            /// <summary>
            /// Tints the texture; over the white pixel it is the colour drawn.
            /// </summary>
            public readonly Microsoft.Xna.Framework.Color color;
            /// <summary>
            /// SpriteBatch depth in [0, 1]; under a FrontToBack sort, higher values draw on top.
            /// </summary>
            public readonly float layer;
            public readonly SpriteImage image;

            public Sprite(SpriteTarget target, double angle, Microsoft.Xna.Framework.Color color, float layer, SpriteImage image)
            {
                this.target = target;
                this.angle = angle;
                this.color = color;
                this.layer = layer;
                this.image = image;
            }
        }

        /// <summary>
        /// Where a sprite goes: World((centre, size)) in world units.
        /// </summary>
        public abstract class SpriteTarget
        {
            public sealed class World : SpriteTarget
            {
                public (Vec pos, Vec size) item;
            }

            public static SpriteTarget NewWorld((Vec, Vec) item) => new World { item = item };
        }

        public abstract class SpriteImage
        {
            public sealed class Texture : SpriteImage
            {
                public Texture2D item;
            }

            public static SpriteImage NewTexture(Texture2D item) => new Texture { item = item };
        }

        public interface IResourceManager
        {
            /// <summary>
            /// The chunk polygons of a map model.
            /// </summary>
            FSharpList<Vec[]> Model(string name);

            Texture2D Texture(string name);
        }
    }

    public static class Color
    {
        public static readonly Microsoft.Xna.Framework.Color projectile = Microsoft.Xna.Framework.Color.Yellow;
        public static readonly Microsoft.Xna.Framework.Color neutral = Microsoft.Xna.Framework.Color.Gray;
        public static readonly Microsoft.Xna.Framework.Color minerals = Microsoft.Xna.Framework.Color.CornflowerBlue;
        public static readonly Microsoft.Xna.Framework.Color wall = Microsoft.Xna.Framework.Color.SaddleBrown;
        public static readonly Microsoft.Xna.Framework.Color friendly = Microsoft.Xna.Framework.Color.LimeGreen;
        public static readonly Microsoft.Xna.Framework.Color enemy = Microsoft.Xna.Framework.Color.Red;
    }

    /// <summary>
    /// Collects the sprites of a frame, then draws them.
    /// </summary>
    public sealed class Renderer
    {
        /// <summary>
        /// Filled during a frame and emptied by Draw, so each frame starts with no sprites.
        /// </summary>
        public readonly List<DomainTypes.Sprite> sprites = new List<DomainTypes.Sprite>();

        /// <summary>
        /// Draws and clears the sprites, each centred on its world position less the camera.
        /// </summary>
        public void Draw(SpriteBatch batch, Vec camera)
        {
            foreach (var sprite in sprites)
            {
                var (pos, size) = ((DomainTypes.SpriteTarget.World)sprite.target).item;
                var texture = ((DomainTypes.SpriteImage.Texture)sprite.image).item;
                // The centre origin puts the sprite's centre on pos, and scaling by size over the
                // texture's pixel size makes it cover size units. A sprite at (500, 400) with the
                // camera at (100, 100) lands at screen point (400, 300).
                batch.Draw(texture, new Vector2((float)(pos.x - camera.x), (float)(pos.y - camera.y)), null, sprite.color, (float)sprite.angle,
                    new Vector2(texture.Width / 2f, texture.Height / 2f), new Vector2((float)size.x / texture.Width, (float)size.y / texture.Height), SpriteEffects.None, sprite.layer);
            }
            sprites.Clear();
        }
    }

    /// <summary>
    /// Models are the text files in Models/ beside the program, one chunk polygon a line
    /// ("x,y x,y ..."), named by their file name. There is no art: every texture is one white pixel,
    /// or null without a graphics device.
    /// </summary>
    public sealed class ResourceManager : DomainTypes.IResourceManager
    {
        /// <summary>
        /// Model name to its chunk polygons, filled once by the constructor.
        /// </summary>
        private readonly Dictionary<string, FSharpList<Vec[]>> models;
        private readonly Texture2D blank;

        public ResourceManager(GraphicsDevice device)
        {
            // Files are read eagerly: a missing folder throws DirectoryNotFoundException, and two
            // files with the same key make ToDictionary throw. Whitespace-only lines are skipped.
            // Points split on spaces and coordinates on the comma, parsed with invariant culture
            // so "0.5" reads the same under every locale. The line "-1,-1 1,-1 1,1" gives a
            // three-vertex polygon.
            models = Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "Models")).ToDictionary(
                file => Extensions.String.dropExtension(Path.GetFileName(file)),
                file => ListModule.OfSeq(File.ReadAllLines(file).Where(line => line.Trim() != "").Select(line =>
                    line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(point => point.Split(','))
                        .Select(xy => vec(double.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture))).ToArray())));
            // Without a device, blank stays null and Texture returns null.
            if (device != null)
            {
                blank = new Texture2D(device, 1, 1);
                blank.SetData(new[] { Microsoft.Xna.Framework.Color.White });
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that no file gave.
        /// </summary>
        public FSharpList<Vec[]> Model(string name) => models[name];

        /// <summary>
        /// The name is ignored: every request gets the same one-pixel texture.
        /// </summary>
        public Texture2D Texture(string name) => blank;
    }
}
