using System.Linq;
using Microsoft.FSharp.Collections;
using Telnobex.Game;

namespace Telnobex
{
    /// <summary>
    /// The units on a map, played one frame at a time.
    /// </summary>
    public sealed class World : DomainTypes.IWorld
    {
        private FSharpList<DomainTypes.IUnit> units = FSharpList<DomainTypes.IUnit>.Empty;

        public World(Presentation.DomainTypes.IResourceManager resources, Environment.DomainTypes.WorldMap map)
        {
            Resources = resources;
            Map = map;
        }

        public Presentation.DomainTypes.IResourceManager Resources { get; }

        public Environment.DomainTypes.WorldMap Map { get; }

        public FSharpList<DomainTypes.IUnit> Units => units;

        public void Add(DomainTypes.IUnit unit)
        {
            units = ListModule.Append(units, ListModule.Singleton(unit));
        }

        /// <summary>
        /// Every unit reads the world first; then their steps change it, the yielded effects are
        /// applied, and the dead units leave.
        /// </summary>
        public void Update(Unit.Context ctx)
        {
            foreach (var step in units.Select(unit => unit.Update(ctx)).ToList())
            {
                step.Invoke(null);
            }
            foreach (var effect in ctx.effects)
            {
                if (effect is DomainTypes.Effect.Damage damage && damage.target.Health > 0)
                {
                    damage.target.Health -= damage.amount;
                    damage.target.Dead |= damage.target.Health <= 0;
                }
            }
            ctx.effects.Clear();
            units = ListModule.Filter(Microsoft.FSharp.Core.FuncConvert.FromFunc<DomainTypes.IUnit, bool>(unit => !unit.Dead), units);
        }
    }
}
