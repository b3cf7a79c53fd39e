/*
 * Shows its objects only while the avatar player's gender matches m_male and hides them otherwise.
 * The check reruns on each enable and can also be called directly to refresh.
 */
using UnityEngine;

namespace bounce
{
public class GenderDependantSlider : MonoBehaviour
{
    public GameObject[] m_gameObjects;
    public bool m_male;

    public void OnEnable()
    {
        Check();
    }

    public void Check()
    {
        bool bOn = SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.IsMale() == m_male;
        foreach (GameObject go in m_gameObjects)
        {
            go.SetActive(bOn);
        }
    }
}
}
