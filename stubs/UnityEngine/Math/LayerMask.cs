// Stand-in for UnityEngine.LayerMask: a 32-bit mask of layers, with the layer names of the project settings.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private int m_Mask;

		// The stand-in's project settings: the name of each of the 32 layers ("" when unnamed):
		// Unity's built-in layers, then the game's own from layer 8.
		public static string[] layerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"ground", "board", "hoop", "basketNet", "scene", "players", "ball", "team1Zones",
			"team2Zones", "allTeamsZones", "ignoreGameplayCamera", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};


		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		// Index of the named layer, -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < layerNames.Length && i < 32; i++)
				if (layerNames[i] == layerName) return i;
			return -1;
		}

		// Mask with the bits of the named layers; unknown names add nothing.
		public static int GetMask(params string[] names)
		{
			int mask = 0;
			if (names == null) return 0;
			foreach (string name in names)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
