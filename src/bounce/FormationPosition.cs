/*
 * Draggable numbered marker for one player or opponent slot in the formation editor. Setup stores
 * the slot index and the editor and labels the marker with the index plus one. Opponent markers
 * are also shrunk to 0.75 scale and tinted grey. While the marker is dragged, the mouse point goes
 * to the editor, which stores it and returns the position to apply.
 */
using UnityEngine;

namespace bounce
{
    public class FormationPosition : MonoBehaviour
    {
        public Material m_oMaterialDefault;
        public TextMesh m_oText;
        public GameObject m_oVisual;

        private const float OPPONENT_SIZE = 0.75f;

        private int m_iPlayerId;
        public int  playerId
        {
            get
            {
                return m_iPlayerId;
            }
            // Changes the index, material and label but leaves the editor reference and opponent
            // flag unchanged.
            set
            {
                MeshRenderer mr         = m_oVisual.GetComponent<MeshRenderer>();

                m_iPlayerId             = value;
                mr.material             = m_oMaterialDefault;
                // Labels are one-based, so index 0 shows "1".
                m_oText.text            = (value + 1).ToString();
            }
        }
        private FormationEditor m_oFormationEditor;
        private bool            m_bIsOpponent;
        
        public void setupPlayer(int _iPlayerId, FormationEditor _oFormationEditor)
        {
            MeshRenderer mr         = m_oVisual.GetComponent<MeshRenderer>();

            m_iPlayerId             = _iPlayerId;
            mr.material             = m_oMaterialDefault;
            m_oFormationEditor      = _oFormationEditor;
            m_oText.text            = (_iPlayerId + 1).ToString();
            m_bIsOpponent           = false;
        }

        public void setupOpponent(int _iPlayerId, FormationEditor _oFormationEditor)
        {
            setupPlayer(_iPlayerId, _oFormationEditor);

            //make em smaller
            transform.localScale    = new Vector3(OPPONENT_SIZE, OPPONENT_SIZE, OPPONENT_SIZE);
            // Reading .material gives this renderer its own material copy, so the grey tint
            // affects only this marker.
            GetComponent<MeshRenderer>().material.color = new Color(0.65f, 0.65f, 0.65f);
            m_bIsOpponent           = true;
        }

        private void OnMouseDrag()
        {
            Vector3 v3MousePos      = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Keeps the marker's current height and takes only x and z from the mouse point.
            Vector3 v3Position      = new Vector3(v3MousePos.x, transform.localPosition.y, v3MousePos.z);

            // The editor may snap the position or return the local origin when no zone is
            // selected, so its result replaces the raw mouse point.
            transform.localPosition = m_oFormationEditor.positionUpdated(m_iPlayerId, v3Position, m_bIsOpponent);
        }
    }
}
