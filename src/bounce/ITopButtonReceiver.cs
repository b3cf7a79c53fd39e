/*
 * Receives presses of four top buttons: assets, modifiers, colors, extra.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace bounce
{
	public interface ITopButtonReceiver
	{
		void OnAssetsPressed();
		void OnModifiersPressed();
		void OnColorsPressed();
		void OnExtraPressed();
	}
}
