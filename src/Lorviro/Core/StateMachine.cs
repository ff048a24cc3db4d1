using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Lorviro.Core
{
    /// <summary>
    /// Base of the components that run as a state machine over an enum of their own. A subclass names
    /// its handlers after the state: <c>Idle_EnterState</c>, <c>Idle_ExitState</c>, <c>Idle_Update</c>
    /// and <c>Idle_FixedUpdate</c> for the state <c>Idle</c>; nothing else calls them.
    /// Setting <see cref="CurrentState"/> to another value calls the old state's ExitState, then the
    /// new state's EnterState; setting the value it already has does nothing. Each frame Update runs
    /// EarlyGlobalUpdate, the state's Update and LateGlobalUpdate; each physics step FixedUpdate runs
    /// the fixed-step counterparts. A handler a subclass does not declare is skipped.
    /// </summary>
    public abstract class StateMachine : MonoBehaviour
    {
        private const int EnterState = 0;
        private const int ExitState = 1;
        private const int UpdateState = 2;
        private const int FixedUpdateState = 3;

        private static readonly string[] HandlerSuffixes = { "_EnterState", "_ExitState", "_Update", "_FixedUpdate" };

        private const BindingFlags HandlerFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The handlers of each state, looked up by name once per component type and state.</summary>
        private static readonly Dictionary<(Type, Enum), MethodInfo[]> handlerCache = new Dictionary<(Type, Enum), MethodInfo[]>();

        private Enum state;

        /// <summary>Time.time when the current state was entered.</summary>
        protected float enteredStateTime;

        /// <summary>
        /// The state the machine is in; null until a subclass sets the first one. Setting a different
        /// value exits the old state and enters the new one at once.
        /// </summary>
        public Enum CurrentState
        {
            get { return state; }
            set
            {
                if (object.Equals(state, value))
                {
                    return;
                }

                if (state != null)
                {
                    RunHandler(state, ExitState);
                }

                // The new state is in place before its EnterState runs, so a change made from inside
                // EnterState exits this state as expected.
                state = value;
                enteredStateTime = Time.time;

                if (value != null)
                {
                    RunHandler(value, EnterState);
                }
            }
        }

        /// <summary>The length of one physics step, the step every fixed-step handler advances by.</summary>
        protected float fixedDeltaTime
        {
            get { return Time.fixedDeltaTime; }
        }

        /// <summary>Runs each frame before the state's Update.</summary>
        protected virtual void EarlyGlobalUpdate()
        {
        }

        /// <summary>Runs each frame after the state's Update.</summary>
        protected virtual void LateGlobalUpdate()
        {
        }

        /// <summary>Runs each physics step before the state's FixedUpdate.</summary>
        protected virtual void EarlyGlobalFixedUpdate()
        {
        }

        /// <summary>Runs each physics step after the state's FixedUpdate.</summary>
        protected virtual void LateGlobalFixedUpdate()
        {
        }

        private void Update()
        {
            EarlyGlobalUpdate();

            // The state is read after the early hook, which may have changed it.
            if (state != null)
            {
                RunHandler(state, UpdateState);
            }

            LateGlobalUpdate();
        }

        private void FixedUpdate()
        {
            EarlyGlobalFixedUpdate();

            if (state != null)
            {
                RunHandler(state, FixedUpdateState);
            }

            LateGlobalFixedUpdate();
        }

        private void RunHandler(Enum forState, int handler)
        {
            MethodInfo method = GetHandlers(GetType(), forState)[handler];
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // The handler's own exception goes on, as if the handler had been called directly.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static MethodInfo[] GetHandlers(Type type, Enum forState)
        {
            MethodInfo[] handlers;
            if (handlerCache.TryGetValue((type, forState), out handlers))
            {
                return handlers;
            }

            string stateName = forState.ToString();
            handlers = new MethodInfo[HandlerSuffixes.Length];
            for (int i = 0; i < HandlerSuffixes.Length; i++)
            {
                handlers[i] = FindHandler(type, stateName + HandlerSuffixes[i]);
            }

            handlerCache[(type, forState)] = handlers;
            return handlers;
        }

        /// <summary>
        /// The most derived parameterless method of that name, private ones of the subclasses included.
        /// </summary>
        private static MethodInfo FindHandler(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(StateMachine); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, HandlerFlags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }

            return null;
        }
    }
}
