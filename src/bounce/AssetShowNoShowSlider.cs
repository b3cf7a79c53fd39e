/*
 * Toggles a control between the first two entries of its resource list, with slider value 0 for
 * entry 0 and 1 for entry 1. OnEnable sets the position from the avatar while m_bIgnoreValueChange
 * is raised, so the change callback does not write it back.
 */
using System.Collections.Generic;

namespace bounce
{
	/// <summary>
	/// Slider to allow to select between showing or not showing a customizable slider item ( for now only used in sleeves)
	/// </summary>
	public class AssetShowNoShowSlider : CustomizationSlider
	{
		#region Slider_callbacks
		private void OnEnable()
		{
			m_bIgnoreValueChange = true;

            List<Resource> resourceList = SceneSingleton<AvatarResources>.Instance.getAvatarResource(controlName).getResourceList( false );
            // Any asset other than entry 1's name puts the slider at 0.
            m_oSlider.value = SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.GetAsset(controlName).Equals( resourceList[ 1 ].m_oResource.name ) ? 1 : 0;

			m_bIgnoreValueChange = false;
		}

		public override void OnSliderValueChanged( float _fValue )
		{
            if (m_bIgnoreValueChange)
            {
                return;
            }

            AudioHelper.PlaySlider();

			List<Resource> resourceList = SceneSingleton<AvatarResources>.Instance.getAvatarResource(controlName).getResourceList( false );

			// Values below 0.5 pick entry 0 and the rest pick entry 1.
			SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer.SetAsset(controlName, m_oSlider.value < 0.5f ? resourceList[ 0 ].m_oResource.name : resourceList[ 1 ].m_oResource.name);

		}
		#endregion
	}
}
