/*
 * Shows one competition team entry: setup fills the crest, the team name (or "?" for a null team),
 * the button's interactivity and a human-controlled marker, and keeps the team for getTeam.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce;

public class CompetitionTeamsUITemplateItem: MonoBehaviour
{
	public SuperAvatar m_oCrest;
	public RTLTMPro.RTLTextMeshPro m_oName;
	public Button m_oButton;
	public GameObject m_oHumanControlled;
	[System.NonSerialized] public int m_iIndex;
	
	private BasketTeam m_oTeam;
	
	public void	setup(BasketTeam oTeam, bool bHumanControlled, bool bInteractive)
	{
		m_oCrest.InitAvatar();
		
		m_oTeam = oTeam;

		m_oButton.interactable = bInteractive;
		m_oName.text = oTeam != null ? oTeam.DisplayName : "?";
		m_oHumanControlled.SetActive(bHumanControlled);
	}
	
	public BasketTeam getTeam()
	{
		return m_oTeam;
	}

	public bool isHumanControlled()
	{
		// Reads the marker's own active flag, so it reports what setup last set.
		return m_oHumanControlled.activeSelf;
	}


}
