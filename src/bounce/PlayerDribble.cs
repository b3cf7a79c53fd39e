/*
 * Picks and plays dribble animations for the player who owns the ball, advancing one step each
 * time the current animator state completes a loop. While idle, a countdown of loops taken from
 * m_vDribblingFrequency runs down and then starts a dribble matching the Random condition. When
 * that dribble's loop ends, it either chains into one of its listed follow-ups with chance
 * m_fDribbleChain or stops and sets a new countdown. The chosen id goes to the animation variables
 * and the look-at component, and deactivate stops and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce {
    
    public class PlayerDribble : PlayerBehavior {

        //------------------------------------------------------------------------------------------------------------
        [Flags]
        public enum eDribbleCondition {
            Sprint = 0x01,
            Turn180 = 0x02,
            Turn90R = 0x04,
            Turn90L = 0x08,
            Random  = 0x10,
        }

        //------------------------------------------------------------------------------------------------------------
        [System.Serializable]
        public class Dribble {
            /// <summary>
            /// Id passed to setDribbling; stopDribbling sends 0 instead.
            /// </summary>
            public int m_iDribble;
            /// <summary>
            /// Ids of entries that may follow this one; each must match some m_iDribble, or the
            /// lookup in updateDribble throws.
            /// </summary>
            public List<int> m_aiChainDribble = new List<int>();
            public eDribbleCondition m_eFlags;
        }

        //------------------------------------------------------------------------------------------------------------
        [SerializeField]
        private List<Dribble> m_aoDribbles = new List<Dribble>();
        [SerializeField]
        private Vector2 m_vDribblingFrequency = new Vector2(5, 10);
        [SerializeField]
        private float m_fDribbleChain = 0.1f;


        //--------------------------------------------------------------------
        private List<Vector2> m_avDirections = new List<Vector2>();


        //--------------------------------------------------------------------
        private int m_iAnimationStoredProgress;
        private bool m_bDribbling;
        private int m_iDribbleCountdown;
        private int m_iLastDribble;


        //--------------------------------------------------------------------
        public override void activate() {

            base.activate();

            m_iAnimationStoredProgress = 0;          
            resetCountdown();
            m_avDirections.Clear();
        }

        //--------------------------------------------------------------------
        public override void update() {

            base.update();

            // Only if we are in contact or owning the ball, we perform the dribble
            if( m_oBall.PlayerOwner != m_oPlayer ) return;

            updateConditions();

            // The integer part of normalizedTime counts completed loops of the layer 0 state: 2.97
            // gives 2 and 3.02 gives 3.
            int iAnimationProgress = Mathf.FloorToInt(m_oPlayer.m_oAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);

            // A rise means a loop just finished, so one dribble step runs. A drop, such as a new
            // state restarting at 0, does nothing, and storing the value below rearms the check.
            if (iAnimationProgress > m_iAnimationStoredProgress) {
                updateDribble();
            }
            m_iAnimationStoredProgress = iAnimationProgress;
        }

        //--------------------------------------------------------------------
        private void updateConditions() {
            m_avDirections.Add(m_oPlayer.getInputVector());            
        }

        //--------------------------------------------------------------------
        private void updateDribble() {

            if (m_bDribbling) {
                // First throws InvalidOperationException if no entry has the stored id.
                Dribble oLastDribble = m_aoDribbles.First((o) => o.m_iDribble == m_iLastDribble);
                if (oLastDribble.m_aiChainDribble.Count > 0 && RandomUtils.value() < m_fDribbleChain) {
                    startDribbling(RandomUtils.getRandomElement(oLastDribble.m_aiChainDribble));
                } else { 
                    stopDribbling();
                }                
            } else {
                // Counts down in whole animation loops, not in frames or seconds.
                m_iDribbleCountdown--;
                if (m_iDribbleCountdown <= 0) {
                    startDribbling(eDribbleCondition.Random);
                }
            }
        }

        //--------------------------------------------------------------------
        private void startDribbling(eDribbleCondition _eFlags) {
            // Only entries whose flags pass contains for the requested condition are candidates.
            // With none, nothing starts and the countdown stays at or below zero, so the next
            // finished loop tries again.
            List<Dribble> validDribbles = m_aoDribbles.Where((o) => o.m_eFlags.contains(_eFlags)).ToList();
            if (validDribbles.Count > 0 ) {
                startDribbling(RandomUtils.getRandomElement(validDribbles).m_iDribble);
            }
        }

        //--------------------------------------------------------------------
        private void startDribbling(int _iIndex) {
            m_iLastDribble = _iIndex;
            m_oPlayer.m_oUpdateAnimationVariables.setDribbling(_iIndex);
            m_bDribbling = true;
            m_oPlayer.m_oLookAt.m_bDribbling = true;
        }

        //--------------------------------------------------------------------
        private void stopDribbling() {
            m_oPlayer.m_oUpdateAnimationVariables.setDribbling(0);            
            resetCountdown();
            m_oPlayer.m_oLookAt.m_bDribbling = false;
        }

        //--------------------------------------------------------------------
        private void resetCountdown() {
            // Also clears m_bDribbling, so activate and stopDribbling both leave the behaviour in
            // the idle countdown.
            m_iDribbleCountdown = UnityUtils.rangeInt(m_vDribblingFrequency);            
            m_bDribbling = false;
        }

        //--------------------------------------------------------------------
        public override void deactivate() {
            base.deactivate();
            stopDribbling();            
        }
    }
}
