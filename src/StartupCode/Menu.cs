/*
 * Builds the menu screens as fixed lists of UI elements, each one created once when the class
 * loads. Each page is an immutable list of text, button and key-hook elements whose actions are
 * GlobalEffect values. Buttons either run a Menu action such as Back.action, or push or pop UI
 * states. The pages share the Presentation wall colour and the same layout: a 700x400 text block
 * at (50,50) above a row of buttons at y=500. The entry assembly's informational version is read
 * into a string.
 */
using System;
using System.Linq;
using System.Reflection;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.Operators;

using Telnobex;
using Telnobex.UI.DomainTypes;
using static Telnobex.Menu;

namespace Telnobex.StartupCode {
  using Unit = Microsoft.FSharp.Core.Unit;

  /// <summary>
  /// Static readonly fields are set in the order they are written, so a field may only use fields
  /// declared above it; optionsPage relies on escapeAction being set first.
  /// </summary>
  static class Menu {
    /// <summary>
    /// Wraps Row.toButton in a ButtonList, giving a function from a list of (label, effect) pairs
    /// to a list of button elements; the pages below call the statically imported buttonList
    /// instead.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Telnobex.GlobalEffect>>, Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>>> buttonListFunction = new Telnobex.Menu.ButtonList(Telnobex.Menu.Row.toButton);

    /// <summary>
    /// Reads the entry assembly's AssemblyInformationalVersionAttribute, which must be present. If
    /// it is missing, the null attribute is dereferenced and the class fails to load.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string versionText = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

    /// <summary>
    /// The list order is text, then "Back" at (250,500) sized 300x50, then "&gt;" at (560,500)
    /// sized 50x50, which runs ShowGeneralControls.action. The five %P() placeholders are filled in
    /// order from the argument array, so Q shows Marine, W shows Worker, E shows Tank, R shows
    /// Wraith and Z shows Kami. Changing the number of placeholders means changing both the array
    /// and the five-string tuple type.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>> controlsPage = FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewText(new Telnobex.UI.DomainTypes.TextInfo(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(50, 50), new Telnobex.Common.DomainTypes.VecI(700, 400)), 1f, PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, string>>("\n                Unit Selection\n\n                LMB - Select\n                RMB - Move\n                Ctrl + RMB - (Mothership) Rally Point / worker rally point (if on minerals)\n                1, 2, 3, ... - Select a control group\n                Ctrl + 1, 2, 3... - Create a control group\n                Shift + 1, 2, 3... - Add to a control group\n                Alt + 1, 2, 3... - Create control group, remove from other control groups\n\n                Abilities\n\n                Q - Ability 1 (Build %P(), Siege)\n                W - Ability 2 (Build %P())\n                E - Ability 3 (Build %P())\n                R - Ability 4 (Build %P())\n                Z - Ability 4 (Build %P())\n                A - Attack Move\n                S - Stop\n                Shift + <ability key> - queue an action\n                Y - Set rally point\n                U - Set worker rally point\n                ESC - Cancel production", new object[] { "Marine", "Worker", "Tank", "Wraith", "Kami" }, null)), true)), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewButton(new Telnobex.UI.DomainTypes.ButtonInfo<Telnobex.GlobalEffect>(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(250, 500), new Telnobex.Common.DomainTypes.VecI(300, 50)), "Back", Telnobex.Presentation.Color.wall, Telnobex.Menu.Back.action)), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewButton(new Telnobex.UI.DomainTypes.ButtonInfo<Telnobex.GlobalEffect>(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(560, 500), new Telnobex.Common.DomainTypes.VecI(50, 50)), ">", Telnobex.Presentation.Color.wall, Telnobex.Menu.ShowGeneralControls.action)), FSharpList<Element<GlobalEffect>>.Empty)));

    /// <summary>
    /// The text has no placeholders, so the argument array is empty and the result type is Unit.
    /// The "&lt;" button at (190,500) sits left of Back and runs the same Back.action.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>> generalControlsPage = FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewText(new Telnobex.UI.DomainTypes.TextInfo(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(50, 50), new Telnobex.Common.DomainTypes.VecI(700, 400)), 1f, PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Unit>("\n                General\n\n                Mouse to the edge of the screen - move camera\n                F10 - Pause Menu\n                F12 - Toggle Debug Mode\n                Alt + Enter - toggle full screen", new object[] {  }, null)), true)), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewButton(new Telnobex.UI.DomainTypes.ButtonInfo<Telnobex.GlobalEffect>(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(250, 500), new Telnobex.Common.DomainTypes.VecI(300, 50)), "Back", Telnobex.Presentation.Color.wall, Telnobex.Menu.Back.action)), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewButton(new Telnobex.UI.DomainTypes.ButtonInfo<Telnobex.GlobalEffect>(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(190, 500), new Telnobex.Common.DomainTypes.VecI(50, 50)), "<", Telnobex.Presentation.Color.wall, Telnobex.Menu.Back.action)), FSharpList<Element<GlobalEffect>>.Empty)));

    /// <summary>
    /// Holds only the credits text and a single Back button at the shared button position, with no
    /// paging controls.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>> creditsPage = FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewText(new Telnobex.UI.DomainTypes.TextInfo(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(50, 50), new Telnobex.Common.DomainTypes.VecI(700, 400)), 1f, PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Unit>("\n                Marine King\n\n                A game by Alex Sample [SAMPLESTUDIO.EXAMPLE]\n\n                Libraries:\n                 - Monogame\n                 - Aether Lenses by lensdev\n                 - Monogame.Extended\n                 - FSharpPlus\n                 - EpPathFinding.cs by pathdev\n                 - Legivel by yamldev\n                 - QuadTrees by treedev\n", new object[] {  }, null)), true)), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewButton(new Telnobex.UI.DomainTypes.ButtonInfo<Telnobex.GlobalEffect>(new Telnobex.UI.DomainTypes.Pos(new Telnobex.Common.DomainTypes.VecI(250, 500), new Telnobex.Common.DomainTypes.VecI(300, 50)), "Back", Telnobex.Presentation.Color.wall, Telnobex.Menu.Back.action)), FSharpList<Element<GlobalEffect>>.Empty));

    /// <summary>
    /// Binds Back.action to a field of its own so the Escape key hook in optionsPage can use it. It
    /// must stay declared before optionsPage, or optionsPage would read null.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Telnobex.GlobalEffect> escapeAction = Telnobex.Menu.Back.action;

    /// <summary>
    /// buttonList turns the two pairs into buttons: "Controls" pushes the controls UI state and
    /// "Back" pops the current one. op_Append then adds a key hook after them, so pressing Escape
    /// runs escapeAction. The hook is last in the list but is not drawn as a button.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>> optionsPage = Operators.op_Append<Element<GlobalEffect>>(buttonList.Invoke(FSharpList<Tuple<string, GlobalEffect>>.Cons(new Tuple<string, GlobalEffect>("Controls", GlobalEffect.NewPushUIState(controls)), FSharpList<Tuple<string, GlobalEffect>>.Cons(new Tuple<string, GlobalEffect>("Back", GlobalEffect.PopUIState), FSharpList<Tuple<string, GlobalEffect>>.Empty))), FSharpList<Element<GlobalEffect>>.Cons(Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>.NewKeyHook(new Telnobex.UI.DomainTypes.KeyHookInfo<Telnobex.GlobalEffect>(Microsoft.Xna.Framework.Input.Keys.Escape, escapeAction)), FSharpList<Element<GlobalEffect>>.Empty));

    /// <summary>
    /// Puts a "Defeat" title in front of two buttons. "Again" emits Reset. "Quit" pushes a confirm
    /// state built from Exit and the prompt "Quit the game?", so the game only exits once the
    /// player confirms.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>> defeatPage = FSharpList<Element<GlobalEffect>>.Cons(title<GlobalEffect>("Defeat"), buttonList.Invoke(FSharpList<Tuple<string, GlobalEffect>>.Cons(new Tuple<string, GlobalEffect>("Again", GlobalEffect.Reset), FSharpList<Tuple<string, GlobalEffect>>.Cons(new Tuple<string, GlobalEffect>("Quit", GlobalEffect.NewPushUIState(confirm(GlobalEffect.Exit, "Quit the game?"))), FSharpList<Tuple<string, GlobalEffect>>.Empty))));

    /// <summary>
    /// Starts at zero when the class loads; nothing in this class writes to it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int initialized = 0;
  }
}
