/*
 * Runs a step where a computer player dunks and the user must palm-block the dunks. activate turns
 * on the practice area and makes the ball owner the dunker, with a sure-success dunk and the other
 * mechanics forbidden, then listens for BallBlockedEvent. Each palmed block is counted in
 * PracticeProData; once that data reports the maximum, the area shrinks and control moves to
 * m_oOnMaxDunkCompleted. deactivate unsubscribes and returns the dunker to normal play.
 */
using System;
using UnityEngine;

namespace bounce
{
    public class PracticeIADunk : PracticeBehavior
    {
        [SerializeField] PracticeProData m_oPracticeSmackData;
        [SerializeField] State m_oOnMaxDunkCompleted;
        [SerializeField] bool m_bFlipDunkPlayerTeam;
        [SerializeField] bool m_bAttackSide;
        [SerializeField] bool m_bConcreteDunkIndex;
        [SerializeField] bool m_bDeactivateDunkPlayerOnExit;
        [SerializeField, Range(0, 3)] int m_iDunkIndex;

        private PracticeAreaCollider m_oArea;
        private bool m_bBlockSucces;
        private bool m_bKeepLoop;
        private PlayerEntity m_oDunkPlayer;

        private CompositeDisposable m_oDisposables = new CompositeDisposable();
        private static readonly int ToShrink = Animator.StringToHash("ToShrink");

        public override void activate()
        {
            base.activate();

            m_oArea = SceneSingleton<InGameUI>.Instance.getPracticeArea();
            m_oPlayer.m_oPlayerJumpBlockDunk.m_oForceOnlyInPalm = true;
            m_oArea.SphereCollider.enabled = true;

            // The dunker is whoever holds the ball at activation, so the previous step must leave
            // the ball with that player.
            m_oDunkPlayer = m_oBall.PlayerOwner;

            bool bPreviousDunkPlayerSide = m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide;
            // When flipping, the team side ends up equal to m_bAttackSide; deactivate sets it to
            // the opposite value.
            if (m_bFlipDunkPlayerTeam)
            {
                m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide = !bPreviousDunkPlayerSide;
                m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide = m_bAttackSide;
            }

            if (m_bConcreteDunkIndex)
            {
                m_oDunkPlayer.ChooseDunkByIndex(m_iDunkIndex);
            }
            else
            {
                // If no dunk is found, the error is logged and activation stops here, before
                // toDunk and before the block subscription, so no blocks get counted.
                if (!m_oDunkPlayer.ChooseDunk())
                {
                    Debug.LogError("No se ha podido encontrar un dunk posible dentro del tutorial PRO");
                    return;
                }

            }
            
            m_oDunkPlayer.toDunk();
            m_oDunkPlayer.m_oCurrentDunk.m_fDunkSuccessProbability = 1;

            // AI is forbidden along with movement and the other actions, so the dunker only
            // carries out the chosen dunk.
            m_oDunkPlayer.setForbiddenMechanics(eMechanics.MOVE | eMechanics.PASS | eMechanics.SHOOT | eMechanics.STEAL | eMechanics.INTERCEPT | eMechanics.JUMP | eMechanics.REBOUND | eMechanics.AI);

            SignalBus.Subscribe<BallBlockedEvent>(OnBallBlocked).AddTo(m_oDisposables);
        }

        void OnBallBlocked(BallBlockedEvent oEvent)
        {
            // Blocks that are not palms are ignored and leave the counter unchanged.
            if (!oEvent.IsPalmed)
            {
                return;
            }

            if (m_oPracticeSmackData.AddDunkSmackedDunk())
            {
                m_oArea.SphereCollider.enabled = false;
                m_oArea.Animator.SetTrigger(ToShrink);
                m_oOnMaxDunkCompleted.changeToMe();
            }

            // The counter is shown against a fixed total of 3, for example "2 / 3" after the
            // second palm.
            SceneSingleton<InGameUI>.Instance.addSuccesCounterEvent(m_oPracticeSmackData.m_iSmackedDunks.ToString() + " / " + 3);
        }

        public override void deactivate()
        {
            base.deactivate();

            m_oDisposables.Dispose();

            bool bPreviousDunkPlayerSide = m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide;
            if (m_bFlipDunkPlayerTeam)
            {
                m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide = !bPreviousDunkPlayerSide;
                m_oDunkPlayer.m_oMyTeam.m_bLeftOrRightSide = !m_bAttackSide;
            }

            if (m_bDeactivateDunkPlayerOnExit)
            {
                m_oDunkPlayer.gameObject.SetActive(false);
            }

            m_oDunkPlayer.allowMechanics();
            m_oDunkPlayer.toGameStopped();
        }
    }
}
