/*
 * Two serializable structs: a private list of Vector3 pairs, and a collider part with parent name
 * and side.
 */
namespace bounce
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public struct PresetPoints
	{
		[SerializeField]
		private List<Pair<Vector3, Vector3>> m_v3FirstForceOnHit;
	}

	[Serializable]
	public struct PlayerColliderPart
	{
		public Transform m_oCollider;

		public string m_sParentName;

		public ePlayerColliderPartSide m_eSide;
	}
}
