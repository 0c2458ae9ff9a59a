using System.Collections.Generic;
using DomainTypes = Telnobex.Game.DomainTypes;

namespace Telnobex.Unit
{
    /// <summary>
    /// A frame as the units see it; keeps the effects they yield for the world to apply.
    /// </summary>
    public sealed class Context : DomainTypes.IContext
    {
        internal readonly List<DomainTypes.Effect> effects = new List<DomainTypes.Effect>();

        public Context(double dt, Common.DomainTypes.IRandom random)
        {
            Dt = dt;
            Random = random;
        }

        public double Dt { get; }

        public Common.DomainTypes.IRandom Random { get; }

        public void Yield(DomainTypes.Effect effect) => effects.Add(effect);
    }
}
