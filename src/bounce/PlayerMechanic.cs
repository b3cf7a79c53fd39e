/*
 * Base for player mechanics that keeps per-animation data: clip name, offset, duration, timed
 * events and bone. willSucceed answers false unless a subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace bounce {
    public class PlayerMechanic : PlayerBehavior {

        [System.Serializable]
        public class EventData {

            [SerializeField] public string m_sName;
            [SerializeField] public float m_fTime;
            [SerializeField] public Vector3 m_v3Offset;
        }

        [System.Serializable]
        public class AnimationData {

            [SerializeField] public string m_sAnimation;
            [SerializeField] public Vector3 m_vOffset;
            [SerializeField] public float m_fDuration;
            /// <summary>
            /// Defaults to -1.
            /// </summary>
            [SerializeField] public float m_fOffsetTime = -1;
            [SerializeField] public List<EventData> m_aoEvents = new List<EventData>();
            [SerializeField] public string m_sBone = "";

            /// <summary>
            /// Compares names after lowercasing both and returns the first match, or null when none
            /// matches.
            /// </summary>
            public EventData getEvent(string _sName) {
                foreach (EventData oEvent in m_aoEvents) {
                    if (oEvent.m_sName.ToLower().Equals(_sName.ToLower())) return oEvent;
                }
                return null;
            }
        }

        [SerializeField]
        protected List<AnimationData> m_aoAnims = new List<AnimationData>();

        public virtual bool willSucceed() {
            return false;
        }
    }

}
