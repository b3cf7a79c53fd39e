/*
 * Drives a state machine straight from Unity's own loop, with no owning state. The machine is
 * activated once in Awake, and its update, fixedUpdate and lateUpdate hooks then run on each
 * matching Unity callback.
 */
using UnityEngine;
namespace  bounce
{
    public class AutoUpdateMachine : MonoBehaviour
    {
        public FENVERIXComponentStateMachine m_oTarget;

        

        // ================================================================ //
        // MONOBEHAVIOUR
        // ================================================================ //
        
        private void Awake()        {m_oTarget.get().activate();   }
        /// <summary>
        /// Unity calls Update before LateUpdate within a frame, so the machine's update runs before
        /// its lateUpdate.
        /// </summary>
        private void Update()       {m_oTarget.get().update();     }
        private void FixedUpdate()  {m_oTarget.get().fixedUpdate();}
        private void LateUpdate()   {m_oTarget.get().lateUpdate(); }
    }
}
