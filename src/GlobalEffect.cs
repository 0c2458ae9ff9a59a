using Microsoft.FSharp.Collections;
using Page = Microsoft.FSharp.Collections.FSharpList<Telnobex.UI.DomainTypes.Element<Telnobex.GlobalEffect>>;
using Vec = Telnobex.Geometry.DomainTypes.Vec;

namespace Telnobex
{
    /// <summary>
    /// What the menus and the level scripts ask of the program.
    /// </summary>
    public abstract class GlobalEffect
    {
        private sealed class Plain : GlobalEffect
        {
        }

        /// <summary>
        /// Starts the current level again.
        /// </summary>
        public static readonly GlobalEffect Reset = new Plain();
        public static readonly GlobalEffect Exit = new Plain();
        public static readonly GlobalEffect PopUIState = new Plain();

        public sealed class PushUIState : GlobalEffect
        {
            public Page page;
        }

        public sealed class LerpCamera : GlobalEffect
        {
            public Vec pos;
        }

        public sealed class LoadLevel : GlobalEffect
        {
            public string name;
        }

        public sealed class Objective : GlobalEffect
        {
            public Game.DomainTypes.UIFilter filter;
        }

        /// <summary>
        /// Sends an enemy squad at the position.
        /// </summary>
        public sealed class Attack : GlobalEffect
        {
            public Vec pos;
        }

        public static GlobalEffect NewPushUIState(Page page) => new PushUIState { page = page };

        public static GlobalEffect NewLerpCamera(Vec pos) => new LerpCamera { pos = pos };

        public static GlobalEffect NewLoadLevel(string name) => new LoadLevel { name = name };

        public static GlobalEffect NewObjective(Game.DomainTypes.UIFilter filter) => new Objective { filter = filter };

        public static GlobalEffect NewAttack(Vec pos) => new Attack { pos = pos };
    }

    /// <summary>
    /// The frame as the level script sees it.
    /// </summary>
    public sealed class ScriptState : Behavior.DomainTypes.IWithDt
    {
        public ScriptState(double dt)
        {
            Dt = dt;
        }

        public double Dt { get; }
    }
}
