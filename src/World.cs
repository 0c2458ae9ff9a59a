using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Telnobex.Game;
using Script = Telnobex.Behavior.DomainTypes.StateMachine<Microsoft.FSharp.Core.Unit, Telnobex.ScriptState, Telnobex.GlobalEffect>;

namespace Telnobex
{
    /// <summary>
    /// The units on a map, played one frame at a time.
    /// </summary>
    public sealed class World : DomainTypes.IWorld
    {
        private FSharpList<DomainTypes.IUnit> units = FSharpList<DomainTypes.IUnit>.Empty;

        /// <summary>
        /// The level script, set by the level and started on the first frame.
        /// </summary>
        public FSharpFunc<World, Script> script;

        private Script running;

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
        /// applied, and the dead units leave. Last the script goes on a frame; its effects are
        /// returned for the program.
        /// </summary>
        public FSharpList<GlobalEffect> Update(Unit.Context ctx)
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
            units = ListModule.Filter(FuncConvert.FromFunc<DomainTypes.IUnit, bool>(unit => !unit.Dead), units);
            var next = running == null ? script?.Invoke(this) : (running as Script.Wait)?.next.Invoke(new ScriptState(ctx.Dt));
            running = next ?? running;
            return next == null ? FSharpList<GlobalEffect>.Empty : next.effects;
        }
    }
}
