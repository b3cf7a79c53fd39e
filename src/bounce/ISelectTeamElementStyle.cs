/*
 * Applies a style to a SelectTeamElement, returning a SelectTeamElement.
 */
namespace bounce
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public interface ISelectTeamElementStyle
	{
		SelectTeamElement ApplyTo(SelectTeamElement element);
	}
}
