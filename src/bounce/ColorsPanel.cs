/*
 * Connects one avatar colour control to the shared ColorPicker. Enabling the panel opens the
 * picker with the avatar's colour, each preview or pick is written to the avatar, and disabling
 * the panel closes the picker.
 */
using UnityEngine;

namespace bounce{
	public class ColorsPanel : MonoBehaviour, ColorPickerUser
	{
		[SerializeField] private string avatarControlName;
		/// <summary>
		/// The last colour the picker sent. close sends the committed colour before
		/// OnColorPickerClose, so this holds that colour when it is applied again.
		/// </summary>
		private Color m_oCurrentColor;

		public void InitColorsPanel()
		{
		}
		
		public void OnEnable()
		{
			m_oCurrentColor = AvatarEditor.Instance.m_oAvatarPlayer.GetColor(avatarControlName);
			ColorPicker.Instance.show(m_oCurrentColor, this);
		}

		private void OnDisable()
		{
			ColorPicker.Instance.close();
		}

		public void SetColor(Color _oColor)
		{
			m_oCurrentColor = _oColor;
			AvatarEditor.Instance.m_oAvatarPlayer.SetColor(avatarControlName, _oColor);
		}

		public void OnColorPickerClose()
		{
			AvatarEditor.Instance.m_oAvatarPlayer.SetColor(avatarControlName, m_oCurrentColor);
		}
	}
}
