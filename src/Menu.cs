/*
 * Builds the game's menu pages as F# lists of UI elements, where each button holds the
 * GlobalEffect it gives when clicked. Most pages are values read from StartupCode.Menu. The main
 * page and confirm build a new list on every access or call. ButtonList turns labelled rows into
 * buttons by passing each row and its index to its button function, so a row's place in the list
 * sets its vertical position. Pages lead to one another only through effects that push or pop UI
 * states.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Telnobex.UI.DomainTypes;
using FUnit = Microsoft.FSharp.Core.Unit;
using Page = Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>>;
using Rows = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Telnobex.GlobalEffect>>;
using VecI = Telnobex.Common.DomainTypes.VecI;

namespace Telnobex
{
    /// <summary>
    /// The menu pages, 800x600 pixels; the values are built in StartupCode.Menu.
    /// </summary>
    public static class Menu
    {
        /// <summary>
        /// Makes a column of buttons, one a row, each giving its effect when clicked.
        /// </summary>
        public static FSharpFunc<Rows, Page> buttonList => StartupCode.Menu.buttonListFunction;

        public static Page controls => StartupCode.Menu.controlsPage;

        public static Page options => StartupCode.Menu.optionsPage;

        public static Page defeat => StartupCode.Menu.defeatPage;

        public static Page credits => StartupCode.Menu.creditsPage;

        public static string versionText => StartupCode.Menu.versionText;

        /// <summary>
        /// The page at the bottom of the stack: every level, the controls, the credits and quitting.
        /// </summary>
        public static Page main => FSharpList<Element<GlobalEffect>>.Cons(
            Element<GlobalEffect>.NewText(new TextInfo(new Pos(new VecI(10, 570), new VecI(200, 30)), 0.7f, versionText, false)),
            buttonList.Invoke(ListModule.OfSeq(System.Linq.Enumerable.Concat(
                System.Linq.Enumerable.Select(System.Linq.Enumerable.Concat(Levels.All, Levels.worldFactories), level => Tuple.Create(level.Key, GlobalEffect.NewLoadLevel(level.Key))),
                new[] { Tuple.Create("Controls", GlobalEffect.NewPushUIState(controls)), Tuple.Create("Credits", GlobalEffect.NewPushUIState(credits)), Tuple.Create("Quit", GlobalEffect.NewPushUIState(confirm(GlobalEffect.Exit, "Quit the game?"))) }))));

        /// <summary>
        /// Generic in E, so a title can sit on a page of any effect type; it spans the full
        /// 800-pixel width and is 60 pixels tall, at scale 2.
        /// </summary>
        public static Element<E> title<E>(string text) => Element<E>.NewText(new TextInfo(new Pos(new VecI(0, 10), new VecI(800, 60)), 2f, text, true));

        /// <summary>
        /// Asks the question: Yes gives the effect, No goes back.
        /// </summary>
        public static Page confirm(GlobalEffect effect, string question) =>
            FSharpList<Element<GlobalEffect>>.Cons(title<GlobalEffect>(question), buttonList.Invoke(ListModule.OfArray(new[] { Tuple.Create("Yes", effect), Tuple.Create("No", GlobalEffect.PopUIState) })));

        /// <summary>
        /// Row i sits at y = 80 + i*55, so row 0 is at 80 and row 2 at 190. Because each button is
        /// 50 tall, there is a 5-pixel gap between rows. The x of 250 and width of 300 leave 250
        /// pixels on each side of the 800-pixel page.
        /// </summary>
        internal static class Row
        {
            /// <summary>
            /// Row i as a button, 55 pixels below row i - 1.
            /// </summary>
            internal static readonly FSharpFunc<int, FSharpFunc<Tuple<string, GlobalEffect>, Element<GlobalEffect>>> toButton =
                FuncConvert.FromFunc<int, FSharpFunc<Tuple<string, GlobalEffect>, Element<GlobalEffect>>>(i => FuncConvert.FromFunc<Tuple<string, GlobalEffect>, Element<GlobalEffect>>(row =>
                    Element<GlobalEffect>.NewButton(new ButtonInfo<GlobalEffect>(new Pos(new VecI(250, 80 + i * 55), new VecI(300, 50)), row.Item1, Presentation.Color.wall, FuncConvert.FromFunc<FUnit, GlobalEffect>(_ => row.Item2)))));
        }

        internal sealed class ButtonList : FSharpFunc<Rows, Page>
        {
            /// <summary>
            /// Curried with the row index first, so the index is fixed before the row is given.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<Tuple<string, GlobalEffect>, Element<GlobalEffect>>> button;

            internal ButtonList(FSharpFunc<int, FSharpFunc<Tuple<string, GlobalEffect>, Element<GlobalEffect>>> button)
            {
                this.button = button;
            }

            /// <summary>
            /// MapIndexed passes each index and then its row, which matches button's argument
            /// order. An empty row list gives an empty page.
            /// </summary>
            public override Page Invoke(Rows rows) => ListModule.MapIndexed(button, rows);
        }

        /// <summary>
        /// The effect is fixed, so the closure ignores its unit argument and always pops the top
        /// page.
        /// </summary>
        internal static class Back
        {
            /// <summary>
            /// Leaves the page: Back, "<" and Escape.
            /// </summary>
            internal static readonly FSharpFunc<FUnit, GlobalEffect> action = FuncConvert.FromFunc<FUnit, GlobalEffect>(_ => GlobalEffect.PopUIState);
        }

        internal static class ShowGeneralControls
        {
            /// <summary>
            /// Pushes the general controls page on top of the current one, so popping it returns to
            /// the page that was showing before.
            /// </summary>
            internal static readonly FSharpFunc<FUnit, GlobalEffect> action = FuncConvert.FromFunc<FUnit, GlobalEffect>(_ => GlobalEffect.NewPushUIState(StartupCode.Menu.generalControlsPage));
        }
    }
}
