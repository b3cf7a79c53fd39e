/*
 * Temporarily moves every mesh and skinned mesh renderer under this object onto one layer, and
 * later restores each GameObject's previous layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce {
    public class PlayerRendererController : MonoBehaviour {
        private List<Renderer> m_aoRenderers = new List<Renderer>();
        private Dictionary<GameObject, int> m_dLayerBackup = new Dictionary<GameObject, int>();

        //--------------------------------------------------------------------
        public void resetLayer() {
            if (m_aoRenderers != null) {
                for( int i = 0; i < m_aoRenderers.Count; i++) {
                    if( m_dLayerBackup.ContainsKey(m_aoRenderers[i].gameObject) ) {
                        m_aoRenderers[i].gameObject.layer = m_dLayerBackup[m_aoRenderers[i].gameObject];
                    }
                }
            }
            // Both collections are emptied, so a second resetLayer does nothing.
            m_aoRenderers.Clear();
            m_dLayerBackup.Clear();
        }

        //--------------------------------------------------------------------
        public void setLayer(int _iLayer) {
            // Clearing the backup first means a second setLayer without resetLayer records the
            // already changed layers as the originals.
            m_dLayerBackup.Clear();
            m_aoRenderers.Clear();
            // GetComponentsInChildren without arguments skips inactive objects, so those keep
            // their layer and are not backed up.
            m_aoRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());
            m_aoRenderers.AddRange(GetComponentsInChildren<SkinnedMeshRenderer>());
            for ( int i = 0; i < m_aoRenderers.Count; i++) {
                m_dLayerBackup[m_aoRenderers[i].gameObject] = m_aoRenderers[i].gameObject.layer;
                m_aoRenderers[i].gameObject.layer = _iLayer;
            }
        }
    }
}
