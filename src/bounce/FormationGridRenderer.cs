/*
 * Draws grid lines over the court while enabled and removes them when disabled. The court
 * transform supplies the centre, rotation, right and forward axes, and size (its x and z scale).
 * FormationData.ZONES_MAX supplies the number of cells along each axis. Only interior lines are
 * drawn, so n cells give n-1 evenly spaced lines.
 */
using UnityEngine;

namespace bounce
{
    public class FormationGridRenderer : MonoBehaviour
    {
        public GameObject m_oCourt;
        public GameObject m_oGridContainer;
        public GameObject m_oLineObject;

        private void OnEnable()
        {
            // The grid is only built when the court, container and line template are all assigned.
            if (m_oCourt != null && m_oGridContainer != null && m_oLineObject != null)
            {
                Transform oCourtTransform   = m_oCourt.transform;
                CreateGrid(oCourtTransform.position, oCourtTransform.rotation, oCourtTransform.right, oCourtTransform.forward, UnityUtils.toVector2xz(oCourtTransform.localScale), FormationData.ZONES_MAX);
            }
        }

        private void OnDisable()
        {
            if (m_oGridContainer != null)
            {
                UnityUtils.destroyAllChildrens(m_oGridContainer);
            }
        }

        private void CreateGrid(Vector3 _vGridCenter, Quaternion _oRotation, Vector3 _vGridRightDirection, Vector3 _vGridUpDirection, Vector2 _vGirdSize, Vector2Int _vGridResolution)
        {
            //Calculo an horizontal and vertical line as start points comparing them to the grid border
            Vector3 vHorizontalEnd1     = _vGridCenter + (_vGridUpDirection * _vGirdSize.y * 0.5f);
            Vector3 vHorizontalEnd2     = _vGridCenter - (_vGridUpDirection * _vGirdSize.y * 0.5f);
            // Lines across the court are spaced between the front and back edges, and each is as
            // long as the court width.
            CreateGridLines(vHorizontalEnd1, vHorizontalEnd2, _vGridResolution.y, _vGirdSize.x, _oRotation);

            Vector3 vVerticalEnd1       = _vGridCenter - (_vGridRightDirection * _vGirdSize.x * 0.5f);
            Vector3 vVerticalEnd2       = _vGridCenter + (_vGridRightDirection * _vGirdSize.x * 0.5f);

            // Lines along the court are turned 90 degrees about up and spaced between the left and
            // right edges. Each is as long as the court depth.
            Quaternion oRotation        = _oRotation * Quaternion.AngleAxis(90.0f, Vector3.up);
            CreateGridLines(vVerticalEnd1, vVerticalEnd2, _vGridResolution.x, _vGirdSize.y, oRotation);
        }

        private void CreateGridLines(Vector3 _vStartPoint, Vector3 _vEndPoint, int _iCellsCount, float _fLineLength, Quaternion _oRotation)
        {
            // Starts at 1 and stops before the cell count so the border lines are skipped. With 4
            // cells, lines sit at fractions 0.25, 0.5 and 0.75.
            for (int i = 1; i < _iCellsCount; ++i)
            {
                float fAlpha    = ((float)i) / ((float)_iCellsCount);
                GameObject oLine = GameObject.Instantiate(m_oLineObject, m_oGridContainer.transform);
                // The interpolated point and rotation are applied as local values inside the grid
                // container.
                oLine.transform.SetLocalPositionAndRotation(Vector3.Lerp(_vStartPoint, _vEndPoint, fAlpha), _oRotation );
                // Only x scale is set to the line length, and the template's y and z scale are
                // kept.
                oLine.transform.localScale              = new Vector3(_fLineLength, oLine.transform.localScale.y, oLine.transform.localScale.z);
                // Each clone is activated because clones keep the template's active state.
                oLine.SetActive(true);
            }
        }
    }
}
