/*
 * Base for state-machine components that carry an editor comment and a line colour. m_sComment is
 * serialized but hidden from the inspector. The getter and setter let editor code read and write
 * it, such as the LineHeaderGroup attribute on StateTransition, which names them.
 */
using UnityEngine;

namespace bounce
{
    public abstract class FenveRixMonoBehaviour : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField] string m_sComment;

        // ================================================================ //

        public abstract Color getLineColor();
        
        // ================================================================ //

        protected virtual void Start(){}
        public void           setComment(string _sComment)  { m_sComment = _sComment; }
        public string         getComment()                  { return m_sComment; }
    }
}
