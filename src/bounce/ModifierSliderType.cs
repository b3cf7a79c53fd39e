/*
 * Five modifier slider modes, including a second move mode, Move2.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace bounce
{
	public enum ModifierSliderType
	{
		Move,
		Separate,
		Rotate,
		Scale,
		Move2,
	}
}
