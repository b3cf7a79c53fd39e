/*
 * On Awake, Instantiator clones each prefab in m_managers under its own transform. It puts every
 * object in the clone's hierarchy on the configured layer and can deactivate the clone.
 * LayerAttribute stores that layer index and exposes it as an index and as a single-bit mask.
 */
using UnityEngine;

namespace bounce
{
    //-------------------------------------------
    public class Instantiator : MonoBehaviour
    {
        public GameObject[] m_managers;
        public LayerAttribute m_layer;
        public bool m_disable = false;

        public void Awake()
        {
            foreach (GameObject oManager in m_managers)
            {
                GameObject oManagerInstance = Instantiate(oManager);
                oManagerInstance.transform.SetParent(this.transform, false);
                oManagerInstance.setLayerAllHierarchy(m_layer.LayerIndex);

                if(m_disable)
                    oManagerInstance.SetActive(false);
            }
        }
    }

    //-------------------------------------------
    [System.Serializable]
    public class LayerAttribute
    {
        [SerializeField] int m_LayerIndex = 0;
        public int LayerIndex
        {
            get { return m_LayerIndex; }
        }

        public void Set(int _layerIndex)
        {
            // Values outside 1 to 31, including 0, are ignored and leave the stored index
            // unchanged.
            if (_layerIndex > 0 && _layerIndex < 32)
            {
                m_LayerIndex = _layerIndex;
            }
        }

        public int Mask
        {
            get
            {
				// Index 8 gives 256.
				return 1 << (m_LayerIndex );
            }
        }
    }
}
