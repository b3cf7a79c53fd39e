/*
 * Transition conditions on Rewired actions, and behaviors that copy stick input into shared
 * vectors. TransitionOnRewiredAction fires on a held action, a fresh press, or a press within a
 * recent time window, and any one of them is enough. TransitionOnRewiredActionReleased does the
 * same for releases. The two stick behaviors read a pair of horizontal and vertical actions as a
 * Vector2 on each update and store it with setManually.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace bounce
{
    public class TransitionOnRewiredAction : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public int      m_iPlayer;
        public string   m_sAction;
        public bool     m_bOnPressed;
        public bool     m_bOnJustPressed = true;
        /// <summary>
        /// A value of 0 or less turns the time-window test off.
        /// </summary>
        public float    m_fTimeWindow;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // The tests are ORed, each switched by its own field. With m_bOnPressed set, the
            // condition fires on every frame the action is held. With both flags false and
            // m_fTimeWindow at 0, it never fires.
            if
            (
                (m_bOnPressed && SceneSingleton<RewiredManager>.Instance.GetAction(m_iPlayer, m_sAction)) ||
                (m_bOnJustPressed && SceneSingleton<RewiredManager>.Instance.GetActionDown(m_iPlayer, m_sAction)) ||
                (m_fTimeWindow > 0 && SceneSingleton<RewiredManager>.Instance.WasActionPressed(m_iPlayer, m_sAction, m_fTimeWindow))
            )
            {
                return true;
            }

            return false;
        }
    }

    public class TransitionOnRewiredActionReleased : StateTransition
    {
        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        public int      m_iPlayer;
        public string   m_sAction;
        public bool     m_bOnReleased;
        public bool     m_bOnJustReleased = true;

        // ================================================================ //
        // STATETRANSITION
        // ================================================================ //

        public override bool update()
        {
            // m_bOnReleased fires on any frame the action is not held, even if it was never
            // pressed. m_bOnJustReleased fires only on the frame the action goes up.
            if
            (
                (m_bOnReleased && !SceneSingleton<RewiredManager>.Instance.GetAction(m_iPlayer, m_sAction)) ||
                (m_bOnJustReleased && SceneSingleton<RewiredManager>.Instance.GetActionUp(m_iPlayer, m_sAction))
            )
            {
                return true;
            }

            return false;
        }
    }

    public class UpdateRewiredTwoAxis : PlayerBehavior
    {
        // ================================================================ //
        // INSTANCE ATTRIBUTES
        // ================================================================ //

        public int      m_iIndex;
        public string   m_sHorizontal;
        public string   m_sVertical;
        public FENVERIXVector2 m_oTarget;

        // ================================================================ //
        // HOCCOMPONENTGENERIC
        // ================================================================ //

        public override void update()
        {
            // Unlike UpdateVectorWithRewiredAxis, this does not call base.update.
            m_oTarget.setManually(SceneSingleton<RewiredManager>.Instance.GetStickV2(m_iIndex, m_sHorizontal, m_sVertical));
        }
    }


    public class UpdateVectorWithRewiredAxis : Behavior
    {
        public int m_iIndex;
        public FENVERIXVector2 m_oVector;
        public string m_sHorizontal;
        public string m_sVertical;

        public override void update()
        {
            base.update();

            // Once updates stop, the vector keeps the last value written.
            m_oVector.setManually(SceneSingleton<RewiredManager>.Instance.GetStickV2(m_iIndex, m_sHorizontal, m_sVertical));
        }
    }
}
