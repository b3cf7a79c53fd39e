/*
 * Base UI slider that binds a Slider to one named float on the avatar editor's player. A user move
 * writes the value with SetFloat and plays a slider sound, and whenever an avatar is set,
 * UpdateSliderValue reads the stored float back into the slider. InitSlider must run before either
 * path, because it caches the Slider both use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class CustomizationSlider : MonoBehaviour
    {
        public string controlName;

        protected Slider m_oSlider;
        protected bool m_bIgnoreValueChange;

        public void InitSlider()
        {
            m_oSlider = GetComponent<Slider>();
            // Removing before adding keeps each listener registered only once, even if InitSlider
            // is called repeatedly.
            m_oSlider.onValueChanged.RemoveListener(OnSliderValueChanged);
            m_oSlider.onValueChanged.AddListener(OnSliderValueChanged);
            SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.m_oOnAvatarSet.RemoveListener(UpdateSliderValue);
            SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.m_oOnAvatarSet.AddListener(UpdateSliderValue);
        }

        public virtual void OnSliderValueChanged(float _fValue)
        {
            if (m_bIgnoreValueChange)
            {
                return;
            }
            SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.SetFloat(controlName, m_oSlider.value);
            AudioHelper.PlaySlider(false);
        }

        public void UpdateSliderValue()
        {
            // An empty controlName skips the update and leaves the slider where it was.
            if (controlName != "")
            {
                // The flag makes OnSliderValueChanged return early while the value is set in code,
                // so loading a value neither writes it back nor plays a sound.
                m_bIgnoreValueChange = true;
                m_oSlider.value = SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.GetFloat(controlName);
                m_bIgnoreValueChange = false;
            }
        }
    }
}
