using UnityEngine;

namespace bounce
{
    // Base for entities in a match; keeps their 2D position on the court.
    public class GameEntity : StateMachine
    {
        /// <summary>
        /// Refreshed in lateUpdate, so it holds the position after this frame's movement.
        /// </summary>
        [System.NonSerialized] public Vector2 m_vPosXZ;

        /// <summary>
        /// Shows this entity's debug drawing and log lines.
        /// </summary>
        public bool m_bDebugState;

        public override void lateUpdate()
        {
            base.lateUpdate();
            m_vPosXZ = GameUtils.posXZ(this);
        }
    }
}
