/*
 * Tests that menu buttons and key hooks give the expected GlobalEffect values. Click finds one
 * button by label and invokes its function with null as F# unit. Pushed takes the page out of a
 * PushUIState effect, so a test can follow one page into the next. Assert.Same holds because the
 * effects without data and the pages are shared instances.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Telnobex.UI.DomainTypes;
using Xunit;
using Page = Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>>;

namespace Telnobex.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Single throws unless exactly one button on the page has the label.
        /// </summary>
        static GlobalEffect Click(Page page, string label) =>
            page.OfType<Element<GlobalEffect>.Button>().Single(b => b.item.label == label).item.onClick.Invoke(null);

        /// <summary>
        /// The cast throws if the click did not push a page.
        /// </summary>
        static Page Pushed(GlobalEffect effect) => ((GlobalEffect.PushUIState)effect).page;

        [Fact]
        public void ButtonsAndKeysGiveTheirEffects()
        {
            Assert.Same(GlobalEffect.PopUIState, Click(Menu.controls, "Back"));
            var general = Pushed(Click(Menu.controls, ">"));
            Assert.Same(StartupCode.Menu.generalControlsPage, general);
            Assert.Same(GlobalEffect.PopUIState, Click(general, "<"));
            Assert.Same(GlobalEffect.PopUIState, Click(general, "Back"));
            Assert.Same(GlobalEffect.PopUIState, Click(Menu.credits, "Back"));
            var escape = Menu.options.OfType<Element<GlobalEffect>.KeyHook>().Single().item;
            Assert.Equal(Keys.Escape, escape.key);
            Assert.Same(GlobalEffect.PopUIState, escape.action.Invoke(null));
            Assert.Same(Menu.controls, Pushed(Click(Menu.options, "Controls")));
            Assert.Same(GlobalEffect.Reset, Click(Menu.defeat, "Again"));
            var quit = Pushed(Click(Menu.defeat, "Quit"));
            Assert.Same(GlobalEffect.Exit, Click(quit, "Yes"));
            Assert.Same(GlobalEffect.PopUIState, Click(quit, "No"));
        }

        [Fact]
        public void TheMainMenuListsTheLevels()
        {
            // Buttons that give other effects, such as Quit, drop out at OfType<LoadLevel>, and
            // the names follow button order.
            var levels = Menu.main.OfType<Element<GlobalEffect>.Button>().Select(b => b.item.onClick.Invoke(null)).OfType<GlobalEffect.LoadLevel>().Select(l => l.name);
            Assert.Equal(new[] { "line-of-fire", "line-of-wraith", "square-cave", "test-corner", "tutorial", "shootingrange" }, levels);
            Assert.Same(GlobalEffect.Exit, Click(Pushed(Click(Menu.main, "Quit")), "Yes"));
        }

        [Fact]
        public void TheControlsNameTheUnitsInOrder()
        {
            var text = Menu.controls.OfType<Element<GlobalEffect>.Text>().Single().item.text;
            // IndexOf gives -1 for a missing name. Since the first name must be found, a missing
            // later name would give -1 and break the ascending order, so all five must appear in
            // this order.
            var at = new[] { "Build Marine", "Build Worker", "Build Tank", "Build Wraith", "Build Kami" }.Select(name => text.IndexOf(name)).ToList();
            Assert.True(at[0] >= 0);
            Assert.Equal(at.OrderBy(i => i), at);
        }
    }
}
