/*
 * Drives m_oTarget's state machine from Unity's callbacks, just as AutoUpdateMachine does. It
 * activates the machine in Awake and then forwards update, fixedUpdate and lateUpdate each time
 * Unity calls them.
 */
using UnityEngine;
namespace bounce
{
    public class AutoUpdateMachinePriority : MonoBehaviour
    {
        // ================================================================ //
        // INTANCE
        // ================================================================ //

        public FENVERIXComponentStateMachine m_oTarget;

        



        // ================================================================ //
        // MONOBEHAVIOUR
        // ================================================================ //
        
        private void Awake()        {m_oTarget.get().activate();   }
        /// <summary>
        /// Unity calls Awake before the first Update, so the machine is activated before its first
        /// update through this component.
        /// </summary>
        private void Update()       {m_oTarget.get().update();     }
        /// <summary>
        /// FixedUpdate follows the physics step, so it can run zero, one or several times in a
        /// frame.
        /// </summary>
        private void FixedUpdate()  {m_oTarget.get().fixedUpdate();}
        private void LateUpdate()   {m_oTarget.get().lateUpdate(); }
    }
}
