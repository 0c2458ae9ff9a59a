using DomainTypes = Telnobex.Game.DomainTypes;
using Vec = Telnobex.Geometry.DomainTypes.Vec;

namespace Telnobex.Unit
{
    public static class BoundProjectileModule
    {
        /// <summary>
        /// The flight of a bound projectile toward its target; offset is the sideways jitter it is
        /// drawn with.
        /// </summary>
        public sealed class Core
        {
            public Vec position;
            public DomainTypes.IUnit target;
            public double speed;
            public double offset;

            public Core(Vec position, DomainTypes.IUnit target, double speed)
            {
                this.position = position;
                this.target = target;
                this.speed = speed;
            }
        }

        public static Vec visualPos(Core core) => core.position + Geometry.Vec.xy(core.offset);
    }
}
