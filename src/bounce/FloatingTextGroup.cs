/*
 * Keeps a fixed ring of floating texts cloned from m_oDebugText, and initialize must run before
 * popText. popText hands out the next slot in turn, moves it, sets its text and plays it. After
 * m_iInstances calls a slot is reused even if its text is still showing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
	public class FloatingTextGroup : MonoBehaviour
	{
		public GameObject m_oDebugText;

		public int m_iInstances = 30;
		private FloatingText[] m_aoTexts;
		private int m_iCurrentText = 0;

		public AnimationCurve m_oPositionY;
		
		//------------------------------------------------------------------
		public void initialize()
		{
			m_aoTexts = new FloatingText[m_iInstances];
			for (int i = 0; i < m_aoTexts.Length; ++i)
			{
				m_aoTexts[i] = Utils.clone<GameObject>(m_oDebugText, null, true).GetComponent<FloatingText>();
				m_aoTexts[i].transform.SetParent(transform);
			}
		}
		//------------------------------------------------------------------
		public FloatingText popText(Vector3 _vPosition, string _sText)
		{
			FloatingText oResult = m_aoTexts[m_iCurrentText];
			oResult.transform.position = _vPosition;
			// Wraps around the pool. With 30 instances, slot 29 is followed by slot 0.
			m_iCurrentText = (m_iCurrentText + 1) % m_iInstances;

			var oTextMesh = oResult.GetComponent<FloatingText>();
			oTextMesh.m_oTMPro.text = _sText;
			oTextMesh.play(this);

			return oResult;
		}
	}
}
