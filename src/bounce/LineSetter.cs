/*
 * Draws a closed line, 0.1 wide, through the positions of the three-point line transforms with a
 * LineRenderer, optionally redrawing it every frame, and fires an Animator trigger. SetUpLine or
 * DebugLine must run before Update or DrawLines, because they fetch the LineRenderer and size it
 * to the number of transforms.
 */
using UnityEngine;

namespace bounce
{
    public class LineSetter : MonoBehaviour
    {
        public bool m_bAutoUpdate;
        public Transform[] m_aoThreePointLine;
        Transform[] m_aoTwoPointLine;
        Vector2[] m_aoPoints;

        LineRenderer lineRenderer;

        public Animator m_oAnimator;

        public void SetTiggerUp()
        {
            // Needs m_oAnimator to be set, either in the inspector or by SetUpLine or DebugLine.
            m_oAnimator.SetTrigger("Transition");
        }

        public void Update()
        {
            if(!m_bAutoUpdate)
                return;

            DrawLines();
        }

        public void DebugLine()
        {
            m_oAnimator = GetComponent<Animator>();

            lineRenderer = GetComponent<LineRenderer>();
            // The point count comes from the transform array, matching the one position per
            // transform that DrawLines writes.
            lineRenderer.positionCount = m_aoThreePointLine.Length;
            lineRenderer.loop = true;
            lineRenderer.startWidth = 0.1f;
            lineRenderer.endWidth = 0.1f;

            // Each call creates a new Material instance.
            lineRenderer.material = new Material(Shader.Find("Sprites/Default"));

            DrawLines();
        }


        public void SetUpLine()
        {
            // Unlike DebugLine, the Animator is optional here; without one, m_oAnimator keeps its
            // previous value.
            if(TryGetComponent<Animator>(out Animator animator))
            {
                m_oAnimator = animator;
                Utils.play(m_oAnimator, "3pointLine_base", false, 0, 0);
            }
                

            lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.positionCount = m_aoThreePointLine.Length;
            lineRenderer.loop = true;
            lineRenderer.startWidth = 0.1f;
            lineRenderer.endWidth = 0.1f;

            lineRenderer.material = new Material(Shader.Find("Sprites/Default"));

            DrawLines();
        }

        public void DrawLines()
        {
            // Positions are read from the transforms at call time, so moved transforms show only
            // after this runs again.
            for(int i = 0;i < m_aoThreePointLine.Length; i++)
            {
                lineRenderer.SetPosition(i, m_aoThreePointLine[i].position);
            }
        }
    }
}
