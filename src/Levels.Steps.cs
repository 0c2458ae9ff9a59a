/*
 * Lists the playable levels, with each name mapped to a factory that takes a resource manager,
 * then a random source, and returns a World. The closure classes below build a short camera
 * sequence from the Behavior state machine helpers. LerpCameraThenWait, called with unit, emits a
 * LerpCamera effect and combines it with a DelayedStep that wraps WaitThenContinue. When that step
 * is built, WaitThenContinue creates a waitFor(0.5) machine and a WaitBinder that binds
 * Finish.step after it. Every closure passes its config type and its delta-time type, which must
 * implement IWithDt, through to these helper calls.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FUnit = Microsoft.FSharp.Core.Unit;
using DomainTypes = Telnobex.Game.DomainTypes;
using LevelFactory = Microsoft.FSharp.Core.FSharpFunc<Telnobex.Presentation.DomainTypes.IResourceManager, Microsoft.FSharp.Core.FSharpFunc<Telnobex.Common.DomainTypes.IRandom, Telnobex.World>>;

namespace Telnobex
{
    // All levels.
    public static partial class Levels
    {
        // Playable levels by name
        internal static readonly FSharpMap<string, LevelFactory> All =
            new FSharpMap<string, LevelFactory>(new[]
            {
                new Tuple<string, LevelFactory>("test-corner", TestCorner.level),
                new Tuple<string, LevelFactory>("square-cave", SquareCave.level),
                new Tuple<string, LevelFactory>("line-of-fire", LineOfFire.level),
                new Tuple<string, LevelFactory>("line-of-wraith", LineOfWraith.level),
                new Tuple<string, LevelFactory>("tutorial", Tutorial.level),
            });

        // Binds the wait step to the step that follows it
        [Serializable]
        internal sealed partial class WaitBinder<TConfig, TDt> : FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>
            where TDt : Telnobex.Behavior.DomainTypes.IWithDt
        {
            /// <summary>
            /// The continuation given to bind as its first argument. It takes a unit value and
            /// returns a function from config to the next machine.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func;

            /// <summary>
            /// The machine that bind runs before func. In WaitThenContinue this is the waitFor
            /// machine.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>> step;

            [DebuggerNonUserCode]
            internal WaitBinder(FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>> step)
            {
                this.func = func;
                this.step = step;
            }

            public override Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect> Invoke(TConfig config)
            {
                // Bind gets the same config this closure was called with, so the wait and the step
                // after it are both built for that one config.
                return Telnobex.Behavior.StateMachine.Detail.bind<FUnit, TConfig, FUnit, TDt, GlobalEffect>(func, step, config);
            }
        }

        // Waits half a second, then goes on
        [Serializable]
        internal sealed class WaitThenContinue<TConfig, TDt> : FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>>
            where TDt : Telnobex.Behavior.DomainTypes.IWithDt
        {
            /// <summary>
            /// The class has no fields, so one shared instance is enough. LerpCameraThenWait reuses
            /// it each time it is invoked.
            /// </summary>
            internal static readonly WaitThenContinue<TConfig, TDt> Instance = new WaitThenContinue<TConfig, TDt>();

            [DebuggerNonUserCode]
            internal WaitThenContinue()
            {
            }

            public override FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>> Invoke(FUnit unitVar)
            {
                // Finish.step is read again on each call rather than cached in this class, so each
                // built machine continues with whatever Finish.step holds at that moment.
                FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> next = Finish<TConfig, TDt>.step;
                // This machine becomes the first machine of the WaitBinder, and the next step
                // becomes the continuation.
                FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>> wait =
                    Telnobex.Behavior.StateMachine.waitFor<TConfig, TDt, GlobalEffect>(0.5);
                // The half-second wait runs first and the step from Finish.step is bound after it, so
                // the following step starts only once the wait has finished.
                return new WaitBinder<TConfig, TDt>(next, wait);
            }
        }

        // Delays a step until it runs
        [Serializable]
        internal sealed class DelayedStep<TConfig, TDt> : FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>
            where TDt : Telnobex.Behavior.DomainTypes.IWithDt
        {
            /// <summary>
            /// Builder for the deferred machine. It is never called here, only handed to delay when
            /// Invoke receives a config.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func;

            [DebuggerNonUserCode]
            internal DelayedStep(FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func)
            {
                this.func = func;
            }

            /// <summary>
            /// Building the wrapped machine is left to delay, not done in this method, so
            /// WaitThenContinue's wait is not created while LerpCameraThenWait assembles its
            /// sequence.
            /// </summary>
            public override Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect> Invoke(TConfig config)
            {
                return Telnobex.Behavior.StateMachine.Detail.delay<TConfig, FUnit, TDt, GlobalEffect>(func, config);
            }
        }

        // Moves the camera smoothly to a position, then waits
        [Serializable]
        internal sealed class LerpCameraThenWait<TConfig, TDt> : FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>>
            where TDt : Telnobex.Behavior.DomainTypes.IWithDt
        {
            /// <summary>
            /// Camera target that goes into the LerpCamera effect. It is set by the constructor.
            /// </summary>
            public Telnobex.Geometry.DomainTypes.Vec pos;

            [DebuggerNonUserCode]
            internal LerpCameraThenWait(Telnobex.Geometry.DomainTypes.Vec pos)
            {
                this.pos = pos;
            }

            public override FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>> Invoke(FUnit unitVar)
            {
                // The effect is built from pos on each Invoke, so the target is the value pos
                // holds when the sequence is built, not when the closure was made.
                GlobalEffect effect = GlobalEffect.NewLerpCamera(pos);
                EmitEffect<TConfig, TDt> emit = new EmitEffect<TConfig, TDt>(effect);
                FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> rest = WaitThenContinue<TConfig, TDt>.Instance;
                // The emit machine comes first and the delayed wait-and-continue comes second. The
                // result is: lerp the camera, wait 0.5, then run the Finish.step machine.
                return Telnobex.Behavior.StateMachine.Detail.combine<TConfig, TDt, GlobalEffect, FUnit>(emit, new DelayedStep<TConfig, TDt>(rest));
            }
        }

        // Delays a whole sequence until it runs
        [Serializable]
        internal sealed class DelayedSequence<TConfig, TDt> : FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>
            where TDt : Telnobex.Behavior.DomainTypes.IWithDt
        {
            /// <summary>
            /// Holds the builder for a whole sequence, in the same form as DelayedStep.func.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func;

            [DebuggerNonUserCode]
            internal DelayedSequence(FSharpFunc<FUnit, FSharpFunc<TConfig, Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect>>> func)
            {
                this.func = func;
            }

            public override Telnobex.Behavior.DomainTypes.StateMachine<FUnit, TDt, GlobalEffect> Invoke(TConfig config)
            {
                // Same body as DelayedStep.Invoke: the stored builder and the config go to delay
                // unchanged.
                return Telnobex.Behavior.StateMachine.Detail.delay<TConfig, FUnit, TDt, GlobalEffect>(func, config);
            }
        }

        // True for the marine's shells
        [Serializable]
        internal sealed class IsMarineShell : FSharpFunc<DomainTypes.IUnit, bool>
        {
            /// <summary>
            /// The class has no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly IsMarineShell Instance = new IsMarineShell();

            [DebuggerNonUserCode]
            internal IsMarineShell()
            {
            }

            public override bool Invoke(DomainTypes.IUnit unit)
            {
                // This is a runtime type test. Subclasses of Marine.Shell also match, and a null
                // unit gives false.
                return unit is Telnobex.Unit.Marine.Shell;
            }
        }
    }
}
