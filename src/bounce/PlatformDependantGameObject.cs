using UnityEngine;

namespace bounce
{
    /// <summary>
    /// An object shown only on the platforms it names (none named: everywhere).
    /// </summary>
    public class PlatformDependantGameObject : MonoBehaviour
    {
        public ePlatform m_ePlatforms;

        public void evaluate()
        {
            gameObject.SetActive(m_ePlatforms.checkPlatform());
        }
    }
}
