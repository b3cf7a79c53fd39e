/*
 * Attaches the shared ball to a hand bone of this player's rig while the ball is both held and
 * being moved, and returns it to its previous parent when either condition ends. setMoveBall and
 * ballInHands each flip one flag and call updateState only on a real change. updateState reparents
 * the ball when the combined flag turns on or off. While the ball is attached, LateUpdate pins it
 * to the player's ball anchor every frame.
 */
using UnityEngine;

namespace bounce {
    public class PlayerBallRotator : MonoBehaviour {
        [SerializeField]
        private string m_sBallRotationLinkName = "DEF-palm.03.R";

        // atributes
        private Transform m_oBallRotationLink = null;
        private bool m_bBallInHands = false;
        private bool m_bInMoveBall = false;
        private bool m_bActive = false;
        private BallEntity m_oBall = null;
        private PlayerEntity m_oPlayer = null;
        private Transform m_oHelper = null;

        //--------------------------------------------------------------------
        private void Awake() {
            m_oPlayer = GetComponentInParent<PlayerEntity>();
            // GameUtils.ms_oBall must already be set when this component wakes, since every later
            // step dereferences m_oBall.
            m_oBall = GameUtils.ms_oBall;
        }

        //--------------------------------------------------------------------
        public void setMoveBall(bool _bValue) {
            if( m_bInMoveBall != _bValue ) {
                m_bInMoveBall = _bValue;
                updateState();
            }
        }

        //--------------------------------------------------------------------
        public void ballInHands(bool _bValue) { 
            if( m_bBallInHands != _bValue ) {
                m_bBallInHands = _bValue;
                updateState(); 
            }
        }

        //--------------------------------------------------------------------
        public void updateState() {
            // The bone is searched again whenever the cached one is missing or inactive, so a
            // swapped or disabled rig gets a fresh link.
            if( m_oBallRotationLink == null || !m_oBallRotationLink.gameObject.activeInHierarchy ) {
                m_oBallRotationLink = UnityUtils.findChild(transform, m_sBallRotationLinkName, 15, true);
            }
            bool bActive = m_bBallInHands && m_bInMoveBall;
            if( bActive != m_bActive ) {
                m_bActive = bActive;
                if( m_bActive ) {
                    // Remember the ball's current parent so the off edge can put it back there.
                    m_oHelper = m_oBall.transform.parent;
                    UnityUtils.setParent(m_oBall.transform, m_oBallRotationLink);
                    // Reset the scale after reparenting so the bone's own scale does not carry
                    // into the ball.
                    m_oBall.transform.setGlobalScale(Vector3.one);
                } else if( m_oPlayer == m_oBall.transform.GetComponentInParent<PlayerEntity>() ) {    // check that I stole the ball and it wasn't stored by the stolen player
                    UnityUtils.setParent(m_oBall.transform, m_oHelper);
                    m_oBall.transform.setGlobalScale(Vector3.one);
                }
            }
        }

        // --------------------------------------------------------------------
        private void LateUpdate() {
            if( m_bActive ) {
                if( m_oBall.PlayerOwner == m_oPlayer && m_oBall.transform.parent != null) {
                    // This runs in LateUpdate, so it overrides the position the animated bone gave
                    // the ball that frame.
                    m_oBall.transform.position = m_oPlayer.m_oBallAnchor.position;
                } else {
                    DebugManager.log($"Algo pasa: {m_oBall.PlayerOwner} VS {m_oPlayer} -- {m_oBall.transform.parent}", eLogFlags.ALSAVIO);
                }
            }
        }
    }
}
