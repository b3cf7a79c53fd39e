/*
 * Holds one avatar's control values and flags, and reads or writes them with BinaryFormatter,
 * either the whole object or only the ControlValue array. Other members look up values by control
 * name and read the "maleOrFemale" float.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace bounce
{
	/// <summary>
	/// Class to serialize avatarMenu data
	/// </summary>
	[System.Serializable]
	public class AvatarData
	{
		/// <summary>
		/// -1 until a nickname is assigned.
		/// </summary>
		public int m_iNicknameIndex = -1;
		public ControlValue[] values;
		public int m_iAvatarUniqueId;
		public string m_sAvatarUnlock = "";
		public int m_iNumber;
		public eAvatarType m_eAvatarType;
		public bool m_bSuperFan;
		public bool m_bFavorite;
		public bool m_bEdited;
		public int m_iTeamExclusive;

		public static AvatarData ReadFromBinary( TextAsset _oAsset )
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream memstream = new MemoryStream(_oAsset.bytes);
			// Expects data written by SaveToBinary. Data from SaveToBinaryOnlyValues holds a bare
			// array, and this cast throws InvalidCastException on it.
			return (AvatarData) bf.Deserialize( memstream );
		}

		public static AvatarData ReadFromBinaryOnlyValues( TextAsset _oAsset )
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream memstream = new MemoryStream(_oAsset.bytes);
			// Reads data from SaveToBinaryOnlyValues; every field except values keeps its default.
			return new AvatarData(){ values = (ControlValue[]) bf.Deserialize( memstream ) };
		}

		public void SaveToBinary(string fullName)
		{
			FileStream destination = File.Create(fullName);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(destination, this );
			destination.Close();
		}

		public void SaveToBinaryOnlyValues(string fullName)
		{
			FileStream destination = File.Create(fullName);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(destination, values );
			destination.Close();
		}

		public ControlValue GetControlValue( string sName )
		{
			// Returns the first value with that name, or null if there is none.
			return Array.Find(values, (oCV) => oCV.m_name == sName );
		}

		public string getNickname()
		{
			if (m_eAvatarType == eAvatarType.MASCOT)
			{
				// A mascot takes its name from its team's abbreviation instead of the nickname
				// index.
				return Localization.getTranslation("nba", "mascot_" + SceneSingleton<BasketTeamManager>.Instance.getTeam(m_iTeamExclusive).m_sAbbreviation, false);
			}

			return Localization.getNickname(m_iNicknameIndex);
		}

		public bool IsMale()
		{
			// A missing control counts as male. When the float is neither 0 nor 1, IsMale and
			// IsFemale both return false.
			return GetControlValue( "maleOrFemale" ) == null || Utils.approximately( GetControlValue( "maleOrFemale" ).m_float, 0 );
		}

		public bool IsFemale()
		{
			return GetControlValue( "maleOrFemale" ) != null && Utils.approximately( GetControlValue( "maleOrFemale" ).m_float, 1 );
		}

		public AvatarData Clone()
		{
			AvatarData clone = new AvatarData();
			clone.m_iAvatarUniqueId = m_iAvatarUniqueId;
			clone.m_iNicknameIndex = m_iNicknameIndex;
			clone.m_iNumber = m_iNumber;
			clone.m_eAvatarType = m_eAvatarType;
			clone.m_bFavorite = m_bFavorite;
			clone.m_sAvatarUnlock = m_sAvatarUnlock;
			clone.m_bSuperFan = m_bSuperFan;
			clone.m_bEdited = m_bEdited;
			clone.m_iTeamExclusive = m_iTeamExclusive;
			// Copies the array but not the ControlValue elements.
			clone.values = new ControlValue[ values.Length ];
			values.CopyTo( clone.values, 0 );
			return clone;
		}
	}
}
