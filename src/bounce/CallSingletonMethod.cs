/*
 * Calls a method named by a string on a singleton's Instance. FENVERIXSingletonCallBase.initialize
 * resolves the type from m_sSingleton and reads the static Instance from that type's base type. It
 * then hands the instance to initializeSelf, which binds a delegate once, so call only invokes it.
 * initialize must therefore run before call. The wrappers below use this as a timed event, as a
 * per-frame behavior, and as a transition that compares a bool result.
 */
using UnityEngine;
using System;


namespace bounce
{
    public class CallSingletonMethod : TimedEvent
    {
        public FENVERIXSingletonCall m_oSingletonCall;

        protected override void initialize()
        {
            base.initialize();
            m_oSingletonCall.initialize();
        }

        public override void play()
        {
            base.play();
            m_oSingletonCall.call();
        }
    }
     
    [Serializable]
    public class FENVERIXSingletonCall : FENVERIXSingletonCallBase
    {
        System.Action action;

        protected override void initializeSelf(object _oObject)
        {
            // CreateDelegate with a target and a method name binds a parameterless void instance
            // method, and throws when none fits, so a bad m_sMethod fails at initialize rather
            // than at call.
            action = (System.Action)Delegate.CreateDelegate(typeof(System.Action), _oObject, m_sMethod);
        }

        public void call()
        {
            action();
        }
    }

    [Serializable]
    public class FENVERIXSingletonBoolCall : FENVERIXSingletonTypedCall<bool>
    {
    }

    [Serializable]
    public class FENVERIXSingletonTypedCall<TResult> : FENVERIXSingletonCallBase
    {
        System.Func<TResult> func;

        protected override void initializeSelf(object _oObject)
        {
            // Binds the same way, but the method must take no arguments and return TResult.
            func = (System.Func<TResult>)Delegate.CreateDelegate(typeof(System.Func<TResult>), _oObject, m_sMethod);
        }

        public TResult call()
        {
            return func();
        }
    }


    [Serializable]
    public abstract class FENVERIXSingletonCallBase
    {
        public string m_sSingleton;
        public string m_sMethod;

        protected abstract void initializeSelf(object _oObject);

        public void initialize()
        {
            // Type.GetType with a name that has no assembly part searches only the calling
            // assembly and mscorlib, and needs the namespace. The fallback retries with the bounce
            // prefix after logging a warning.
            Type oSingleton = Type.GetType(m_sSingleton);
            if (oSingleton == null)
            {
                oSingleton = Type.GetType("bounce." + m_sSingleton);
                Debug.LogWarning("pitikuuuu: " + m_sSingleton  + " -> " + m_sMethod);
            }
            // Without FlattenHierarchy, GetProperty does not find static properties declared on a
            // base class, so the lookup moves one level up. For GameStateManager that level is
            // StateMachineSingleton<GameStateManager>.
            oSingleton = oSingleton.BaseType;
            // GetValue(null, null) reads a static property that has no index.
            object oSingletonInstance = oSingleton.GetProperty("Instance").GetValue(null, null);

            initializeSelf(oSingletonInstance);
        }

        public Type GetSingletonType()
        {
            // Unlike initialize, this does no namespace fallback and returns the type itself, not
            // its base type.
            if (!Utils.isNullOrEmpty(m_sSingleton))
            {
                return Type.GetType(m_sSingleton);
            }
            else
            {
                return null;
            }

        }
    }
    public class TransitionOnSingletonMethod : StateTransition
    {
        public FENVERIXSingletonBoolCall m_oSingletonCall;
        public bool  m_bResult;

        public override void activate()
        {
            base.activate();
            // The call is bound again on each activation, so it follows whatever Instance is at
            // the moment the state is entered.
            m_oSingletonCall.initialize();
        }
        public override bool update()
        {
            bool result = m_oSingletonCall.call();
            // m_bResult sets which result fires the transition: with false, it fires when the
            // method returns false.
            return result == m_bResult;
        }
    }
    public class UpdateSingletonMethod : Behavior
    {
        public FENVERIXSingletonCall m_oSingletonCall;

        protected override void initialize()
        {
            base.initialize();
            m_oSingletonCall.initialize();
        }

        public override void update()
        {
            base.update();
            m_oSingletonCall.call();
        }
    }
}
