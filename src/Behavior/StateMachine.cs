using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FUnit = Microsoft.FSharp.Core.Unit;

namespace Telnobex.Behavior
{
    public static class DomainTypes
    {
        public interface IWithDt
        {
            double Dt { get; }
        }

        /// <summary>
        /// A script run frame by frame: Value when it has finished with a result, Wait when it goes
        /// on with the next frame's state. Both carry the effects given off on the way.
        /// </summary>
        public abstract class StateMachine<A, S, E>
        {
            public FSharpList<E> effects;

            public sealed class Value : StateMachine<A, S, E>
            {
                public A value;
            }

            public sealed class Wait : StateMachine<A, S, E>
            {
                public FSharpFunc<S, StateMachine<A, S, E>> next;
            }

            public static StateMachine<A, S, E> NewValue(A value, FSharpList<E> effects) => new Value { value = value, effects = effects };

            public static StateMachine<A, S, E> NewWait(FSharpList<E> effects, FSharpFunc<S, StateMachine<A, S, E>> next) => new Wait { effects = effects, next = next };
        }
    }

    public static class StateMachine
    {
        /// <summary>
        /// Waits frame by frame until the frames' Dt add up to the seconds.
        /// </summary>
        public static FSharpFunc<C, DomainTypes.StateMachine<FUnit, S, E>> waitFor<C, S, E>(double seconds) where S : DomainTypes.IWithDt =>
            FuncConvert.FromFunc<C, DomainTypes.StateMachine<FUnit, S, E>>(_ => wait<S, E>(seconds));

        private static DomainTypes.StateMachine<FUnit, S, E> wait<S, E>(double seconds) where S : DomainTypes.IWithDt =>
            DomainTypes.StateMachine<FUnit, S, E>.NewWait(FSharpList<E>.Empty, FuncConvert.FromFunc<S, DomainTypes.StateMachine<FUnit, S, E>>(state =>
                seconds - state.Dt <= 0 ? DomainTypes.StateMachine<FUnit, S, E>.NewValue(null, FSharpList<E>.Empty) : wait<S, E>(seconds - state.Dt)));

        public static class Detail
        {
            /// <summary>
            /// Runs m, then the machine f makes of its result; the effects of m come first.
            /// </summary>
            public static DomainTypes.StateMachine<B, S, E> then<A, B, S, E>(DomainTypes.StateMachine<A, S, E> m, System.Func<A, DomainTypes.StateMachine<B, S, E>> f)
            {
                if (m is DomainTypes.StateMachine<A, S, E>.Wait waiting)
                {
                    return DomainTypes.StateMachine<B, S, E>.NewWait(m.effects, FuncConvert.FromFunc<S, DomainTypes.StateMachine<B, S, E>>(state => then(waiting.next.Invoke(state), f)));
                }
                var rest = f(((DomainTypes.StateMachine<A, S, E>.Value)m).value);
                var effects = ListModule.Append(m.effects, rest.effects);
                return rest is DomainTypes.StateMachine<B, S, E>.Wait next
                    ? DomainTypes.StateMachine<B, S, E>.NewWait(effects, next.next)
                    : DomainTypes.StateMachine<B, S, E>.NewValue(((DomainTypes.StateMachine<B, S, E>.Value)rest).value, effects);
            }

            public static DomainTypes.StateMachine<B, S, E> bind<A, C, B, S, E>(FSharpFunc<A, FSharpFunc<C, DomainTypes.StateMachine<B, S, E>>> f, FSharpFunc<C, DomainTypes.StateMachine<A, S, E>> m, C config) =>
                then(m.Invoke(config), value => f.Invoke(value).Invoke(config));

            public static DomainTypes.StateMachine<A, S, E> delay<C, A, S, E>(FSharpFunc<FUnit, FSharpFunc<C, DomainTypes.StateMachine<A, S, E>>> f, C config) =>
                f.Invoke(null).Invoke(config);

            /// <summary>
            /// Runs body again and again while pred holds, asking pred before each run.
            /// </summary>
            public static DomainTypes.StateMachine<A, S, E> whileLoop<C, A, S, E>(FSharpFunc<FUnit, bool> pred, FSharpFunc<C, DomainTypes.StateMachine<A, S, E>> body, C config) =>
                pred.Invoke(null)
                    ? then(body.Invoke(config), _ => whileLoop(pred, body, config))
                    : DomainTypes.StateMachine<A, S, E>.NewValue(default, FSharpList<E>.Empty);

            public static FSharpFunc<C, DomainTypes.StateMachine<A, S, E>> combine<C, S, E, A>(FSharpFunc<C, DomainTypes.StateMachine<FUnit, S, E>> first, FSharpFunc<C, DomainTypes.StateMachine<A, S, E>> second) =>
                FuncConvert.FromFunc<C, DomainTypes.StateMachine<A, S, E>>(config => then(first.Invoke(config), _ => second.Invoke(config)));
        }
    }
}
