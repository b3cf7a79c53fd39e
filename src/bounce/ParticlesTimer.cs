/*
 * Counts down m_fTime seconds from Awake or from initialize. When the time runs out it destroys
 * its GameObject, or, if m_bDestroy is off and m_bStop is on, stops its particles and disables
 * itself.
 */
using UnityEngine;

namespace bounce {
	public class ParticlesTimer : MonoBehaviour {
		public float m_fTime;
		public bool m_bStop = true;
		public bool m_bDestroy = true;
		private float m_fTimer;

		void Awake () {
			initialize ();
		}

		public void initialize () {
			m_fTimer = m_fTime;
		}

		void Update () {
			m_fTimer -= Time.deltaTime;
			if (m_fTimer < 0) {
				if (m_bDestroy) {
					Destroy (this.gameObject);
				} else	if (m_bStop) {
					UnityUtils.playParticles (gameObject, false);
					enabled = false;
				}
			}
		}
	}
}
