using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Telnobex.Presentation;
using Vec = Telnobex.Geometry.DomainTypes.Vec;
using FUnit = Microsoft.FSharp.Core.Unit;

namespace Telnobex.Game
{
    public static class DomainTypes
    {
        /// <summary>
        /// Anything that lives in the world. Health 0 means the unit cannot be hurt; the world
        /// removes a unit once it is Dead.
        /// </summary>
        public abstract class IUnit
        {
            public virtual Vec Pos { get; set; }

            public double Radius { get; set; }

            public int Health { get; set; }

            public bool Dead { get; set; }

            /// <summary>
            /// Reads the world and returns the change to apply once every unit has been updated.
            /// </summary>
            public abstract FSharpFunc<FUnit, FUnit> Update(IContext ctx);

            public abstract void Render(Renderer renderer, Common.DomainTypes.Settings settings, Selection selection, float depth);
        }

        /// <summary>
        /// One frame as a unit sees it: its length, the random source, and where effects go.
        /// </summary>
        public interface IContext
        {
            double Dt { get; }

            Common.DomainTypes.IRandom Random { get; }

            void Yield(Effect effect);
        }

        public interface IWorld
        {
            FSharpList<IUnit> Units { get; }

            Environment.DomainTypes.WorldMap Map { get; }

            Presentation.DomainTypes.IResourceManager Resources { get; }

            void Add(IUnit unit);
        }

        public abstract class Effect
        {
            public sealed class Damage : Effect
            {
                public IUnit target;
                public int amount;
            }

            public static Effect NewDamage(IUnit target, int amount) => new Damage { target = target, amount = amount };
        }

        public enum Team
        {
            Friendly,
            Enemy
        }

        /// <summary>
        /// The units the player has selected.
        /// </summary>
        public sealed class Selection
        {
        }

        /// <summary>
        /// What the interface shows beside the world: the current objective.
        /// </summary>
        public sealed class UIFilter
        {
            public string objective;
        }
    }
}
