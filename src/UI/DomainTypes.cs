/*
 * Menu pages are built from three kinds of element: a positioned text with scale and centring, a
 * labelled coloured button, and a key hook. Each kind wraps one record in a nested subclass of
 * Element<E>, made through the New factories. Buttons and hooks hold an F# function from unit to
 * the effect E they give when clicked or pressed.
 */
using Microsoft.FSharp.Core;
using Microsoft.Xna.Framework.Input;
using VecI = Telnobex.Common.DomainTypes.VecI;

namespace Telnobex.UI.DomainTypes
{
    /// <summary>
    /// A screen rectangle: top left corner and size, in pixels.
    /// </summary>
    public sealed record Pos(VecI pos, VecI size);

    public sealed record TextInfo(Pos pos, float scale, string text, bool centred);

    public sealed record ButtonInfo<E>(Pos pos, string label, Microsoft.Xna.Framework.Color color, FSharpFunc<Microsoft.FSharp.Core.Unit, E> onClick);

    public sealed record KeyHookInfo<E>(Keys key, FSharpFunc<Microsoft.FSharp.Core.Unit, E> action);

    /// <summary>
    /// One element of a menu page.
    /// </summary>
    public abstract class Element<E>
    {
        public sealed class Text : Element<E>
        {
            public TextInfo item;
        }

        public sealed class Button : Element<E>
        {
            public ButtonInfo<E> item;
        }

        public sealed class KeyHook : Element<E>
        {
            public KeyHookInfo<E> item;
        }

        /// <summary>
        /// The factories return the base type, so callers tell the cases apart by type test, as
        /// OfType does in the menu tests.
        /// </summary>
        public static Element<E> NewText(TextInfo item) => new Text { item = item };

        public static Element<E> NewButton(ButtonInfo<E> item) => new Button { item = item };

        public static Element<E> NewKeyHook(KeyHookInfo<E> item) => new KeyHook { item = item };
    }
}
