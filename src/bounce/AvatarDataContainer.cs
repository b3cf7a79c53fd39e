using UnityEngine;

namespace bounce
{
    /// <summary>
    /// An asset holding one bundled avatar.
    /// </summary>
    [CreateAssetMenu(fileName = "AvatarData", menuName = "ScriptableObjects/AvatarDataContainer")]
    public class AvatarDataContainer : ScriptableObject
    {
        public AvatarData m_oAvatarData;
    }
}
