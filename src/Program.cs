/*
 * Runs the game over a stack of menu pages and a level world. While a page is open, Update only
 * reads the top page's buttons and key hooks and hands the GlobalEffects they return to Apply.
 * With no page open, it scrolls and eases the camera, steps the world, applies the world's effects
 * and may open the options or defeat page. Draw paints units and walls, then dims the screen under
 * the top page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Telnobex.UI.DomainTypes;
using static Telnobex.Geometry.DomainTypes;
using Page = Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>>;

namespace Telnobex
{
    /// <summary>
    /// The game: a stack of menu pages over the level being played.
    /// </summary>
    public sealed class Program : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// World units a second; at dt 0.02 the camera moves 8 units a frame.
        /// </summary>
        private const double scrollSpeed = 400;

        /// <summary>
        /// Only the top page is drawn and takes input; while any page is open the world is paused.
        /// </summary>
        private readonly Stack<Page> pages = new Stack<Page>();
        private readonly Presentation.Renderer renderer = new Presentation.Renderer();
        private readonly Common.DomainTypes.Settings settings = new Common.DomainTypes.Settings();
        private readonly Game.DomainTypes.Selection selection = new Game.DomainTypes.Selection();
        private readonly Common.DomainTypes.IRandom random = new Common.DomainTypes.SeededRandom(System.Environment.TickCount);
        private Presentation.ResourceManager resources;
        private SpriteBatch batch;
        private SpriteFont font;
        private Texture2D blank;
        private string level;
        private World world;
        /// <summary>
        /// camera is the world point at the screen's top-left corner; cameraTarget is the point it
        /// eases toward.
        /// </summary>
        private Vec camera, cameraTarget;
        private string objective;
        /// <summary>
        /// Last frame's input, kept so that clicks and presses count once, on their edge.
        /// </summary>
        private MouseState mouse;
        private KeyboardState keys;

        public Program()
        {
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 800, PreferredBackBufferHeight = 600 };
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        public static void Main()
        {
            using var game = new Program();
            game.Run();
        }

        /// <summary>
        /// Resources need GraphicsDevice, which the constructor does not have yet. The game opens
        /// on the main menu with no world.
        /// </summary>
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Font");
            resources = new Presentation.ResourceManager(GraphicsDevice);
            blank = resources.Texture("blank");
            pages.Push(Menu.main);
        }

        private void Apply(GlobalEffect effect)
        {
            switch (effect)
            {
                case GlobalEffect.LoadLevel load:
                    level = load.name;
                    Apply(GlobalEffect.Reset);
                    break;
                case GlobalEffect.PushUIState push:
                    pages.Push(push.page);
                    break;
                case GlobalEffect.LerpCamera lerp:
                    // Subtracting half the screen puts pos at the screen centre once Update has
                    // eased the camera there.
                    cameraTarget = lerp.pos - vec(400, 300);
                    break;
                case GlobalEffect.Objective shown:
                    objective = shown.filter.objective;
                    break;
                case GlobalEffect.Attack attack:
                    foreach (var unit in new Levels.SquadSequence(world, attack.pos, 0, null))
                    {
                        world.Add(unit);
                    }
                    break;
                default:
                    if (effect == GlobalEffect.PopUIState)
                    {
                        pages.Pop();
                    }
                    else if (effect == GlobalEffect.Exit)
                    {
                        Exit();
                    }
                    else if (effect == GlobalEffect.Reset)
                    {
                        // TryFind gives null when there is no match, so ?? falls back to
                        // worldFactories; if neither knows the name, .Value throws.
                        var factory = Levels.All.TryFind(level) ?? Levels.worldFactories.TryFind(level);
                        world = factory.Value.Invoke(resources).Invoke(random);
                        // The camera jumps, with no easing, to centre on the first of
                        // FilteredUnits; First throws if there is none.
                        camera = cameraTarget = Levels.FilteredUnits(world, null).First().Pos - vec(400, 300);
                        objective = null;
                        pages.Clear();
                    }
                    break;
            }
        }

        protected override void Update(GameTime gameTime)
        {
            var dt = gameTime.ElapsedGameTime.TotalSeconds;
            var (lastMouse, lastKeys) = (mouse, keys);
            (mouse, keys) = (Mouse.GetState(), Keyboard.GetState());
            if (pages.Count > 0)
            {
                var clicked = mouse.LeftButton == ButtonState.Released && lastMouse.LeftButton == ButtonState.Pressed;
                // ToList invokes every matching handler before any effect is applied.
                var effects = pages.Peek().Select(element => element switch
                {
                    Element<GlobalEffect>.Button button when clicked && Rectangle(button.item.pos).Contains(mouse.Position) => button.item.onClick.Invoke(null),
                    Element<GlobalEffect>.KeyHook hook when keys.IsKeyDown(hook.item.key) && lastKeys.IsKeyUp(hook.item.key) => hook.item.action.Invoke(null),
                    _ => null
                }).Where(effect => effect != null).ToList();
                effects.ForEach(Apply);
            }
            else if (world != null)
            {
                // Each axis is -1, 0 or 1 depending on whether the mouse is within 10 pixels of a
                // screen edge. At x = 5 and dt = 0.02, the camera moves 8 units left.
                var scroll = vec(mouse.X < 10 ? -1 : mouse.X > 790 ? 1 : 0, mouse.Y < 10 ? -1 : mouse.Y > 590 ? 1 : 0) * (scrollSpeed * dt);
                cameraTarget = cameraTarget + scroll;
                // The scroll applies at once, then min(1, 3·dt) of the remaining gap closes: 6% at
                // dt = 0.02, and a full snap once dt reaches a third of a second.
                camera = camera + scroll + (cameraTarget - camera - scroll) * Math.Min(1, 3 * dt);
                foreach (var effect in world.Update(new Unit.Context(dt, random)))
                {
                    Apply(effect);
                }
                // F10 is checked first, so on that frame the defeat check is skipped.
                if (keys.IsKeyDown(Keys.F10) && lastKeys.IsKeyUp(Keys.F10))
                {
                    pages.Push(Menu.options);
                }
                else if (!Levels.FilteredUnits(world, null).Any(Levels.IsMarineShell.Instance.Invoke))
                {
                    // Defeat comes when no unit from FilteredUnits passes IsMarineShell.
                    pages.Push(Menu.defeat);
                }
            }
            base.Update(gameTime);
        }

        private static Rectangle Rectangle(Pos pos) => new Rectangle(pos.pos.x, pos.pos.y, pos.size.x, pos.size.y);

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
            // FrontToBack puts higher depths on top: walls 0.3, objective 0.75, overlay 0.8,
            // buttons 0.85 and page text 0.9.
            batch.Begin(SpriteSortMode.FrontToBack);
            if (world != null)
            {
                foreach (var unit in world.Units)
                {
                    unit.Render(renderer, settings, selection, 0f);
                }
                renderer.Draw(batch, camera);
                foreach (var edge in world.Map.edges)
                {
                    // Only the first two points of each edge are used, shifted into screen space.
                    var (a, b) = (edge.Head - camera, edge.Tail.Head - camera);
                    // The white pixel is rotated to the segment's angle and stretched by
                    // Shell.distance(a, b) along x and to 3 pixels across. Its origin is at the
                    // middle of its left side, so the bar is centred on the line.
                    batch.Draw(blank, new Vector2((float)a.x, (float)a.y), null, Presentation.Color.wall, (float)Math.Atan2(b.y - a.y, b.x - a.x),
                        new Vector2(0, 0.5f), new Vector2((float)Unit.Marine.Shell.distance(a, b), 3), SpriteEffects.None, 0.3f);
                }
                if (objective != null)
                {
                    batch.DrawString(font, objective, new Vector2(10, 10), Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.75f);
                }
            }
            if (pages.Count > 0)
            {
                // Black at alpha 200 dims the paused world without hiding it.
                batch.Draw(blank, new Rectangle(0, 0, 800, 600), null, new Microsoft.Xna.Framework.Color(0, 0, 0, 200), 0, Vector2.Zero, SpriteEffects.None, 0.8f);
                foreach (var element in pages.Peek())
                {
                    var (pos, scale, text, centred) = element switch
                    {
                        Element<GlobalEffect>.Text shown => (shown.item.pos, shown.item.scale, shown.item.text, shown.item.centred),
                        Element<GlobalEffect>.Button button => (button.item.pos, 1f, button.item.label, true),
                        _ => (null, 0f, null, false)
                    };
                    if (element is Element<GlobalEffect>.Button drawn)
                    {
                        batch.Draw(blank, Rectangle(pos), null, drawn.item.color, 0, Vector2.Zero, SpriteEffects.None, 0.85f);
                    }
                    if (text != null)
                    {
                        // Centring offsets the text by half the free space: in a 200-wide box,
                        // text 80 wide at scale 1 starts 60 in.
                        var at = new Vector2(pos.pos.x, pos.pos.y) + (centred ? (new Vector2(pos.size.x, pos.size.y) - font.MeasureString(text) * scale) / 2 : Vector2.Zero);
                        batch.DrawString(font, text, at, Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0.9f);
                    }
                }
            }
            batch.End();
            base.Draw(gameTime);
        }
    }
}
