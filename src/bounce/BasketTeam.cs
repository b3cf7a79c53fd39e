/*
 * Describes one basketball team: its identity, conference and division, the jerseys and logos it
 * can show, arena materials and colours, and a BasketTeamData block holding the per-team state
 * that BasketTeamManager saves and restores. The selected jersey and logo are indices stored in
 * that data block, pointing into m_aoJerseys and m_aoLogos. Every getter and setter here indexes
 * those lists with them, so the indices must stay in range. Avatars are resolved through the
 * AvatarManager scene singleton by each member's m_iAvatarUniqueId, and setAvatar dresses a
 * SuperAvatar in the team's current jersey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class BasketTeam : ICloneable
    {
        public const int SHIRT_NUMBER_MIN = 0;
        public const int SHIRT_NUMBER_MAX = 99;
        public const int MEMBER_MAX = 3;

        public enum eConference
        {
            WESTERN,
            EASTERN
        }

        /// <summary>
        /// Each colour is a separate bit, so one jersey can combine several, such as RED | BLUE.
        /// </summary>
        [Flags]
        public enum eJerseyColorFlag
        {
            WHITE = 2,
            RED = 4,
            BLUE = 8,
            GREEN = 16,
            BLACK = 32,
            YELLOW = 64
        }

        [Serializable]
        public class TeamMember
        {
            public int m_iAvatarUniqueId;
            public ControlValue[] m_aoExtraData;

            /// <summary>
            /// The member stores only an avatar id, so AvatarManager answers for the avatar that id
            /// points to.
            /// </summary>
            public bool isMascot()
            {
                return SceneSingleton<AvatarManager>.Instance.isMascot(m_iAvatarUniqueId);
            }
        }

        [Serializable]
        public class TeamJersey
        {
            public string m_sName;
            public Texture m_oTexture;
            public eJerseyColorFlag m_eColors = eJerseyColorFlag.WHITE;
            public string m_sUnlockID = "";
            /// <summary>
            /// Passed to setPlayerNumber together with the shirt number whenever this jersey is the
            /// current one.
            /// </summary>
            public float m_fNumbersSeparation = 0.5f;

            public TeamJersey()
            {
            }

            public TeamJersey(Texture _oTexture, string _sName)
            {
                m_oTexture = _oTexture;
                m_sName = _sName;
            }
        }

        [Serializable]
        public class TeamLogo
        {
            public string m_sName;
            public Sprite m_oLogo;
            public string m_sUnlockID = "";
            public Vector2 m_vLogoScale = new Vector2(1f, 1f);
            public Vector2 m_vLogoOffset = new Vector2(0f, 0f);
        }

        /// <summary>
        /// The mutable, saved part of a team. BasketTeamManager.saveTeams writes these objects to
        /// the save, and its Update puts saved ones back into teams by m_iTeamUniqueId.
        /// </summary>
        [Serializable]
        public class BasketTeamData
        {
            [HideInInspector] public int m_iTeamUniqueId;
            public TeamMember[] m_aoMembers;

            public bool m_bFavorite;

            /// <summary>
            /// Index into the owning team's m_aoJerseys; setJersey only moves it to jerseys whose
            /// unlock check passes.
            /// </summary>
            public int m_iJerseyIndex;

            public int m_iCurrentLogoIndex; // 0 is the default one
        }

        public int m_iTeamUniqueId;

        public string m_sName;

        public string m_sTeam;

        // Without this field, the team will be hidden
        public eDivision m_eDivision;

        public string m_sAbbreviation;
        public string m_sShortName = "";


        public eConference m_eConference;

        public Sprite m_oIcon;

        public List<TeamJersey> m_aoJerseys = new List<TeamJersey>();

        public List<TeamLogo> m_aoLogos = new List<TeamLogo>();

        public Material m_oMaterialChairs;
        public Material m_oMaterialParquet;
        public Material m_oMaterialLines;
        public Material m_oMaterialDecoration;
        public Material m_oMaterialHoop;
        public Material m_oMaterialStand;
        public Material m_oMaterialPubli;
        public Material m_oMaterialLetters;

        public Color m_oButtonColor;
        public Color m_oControllerColor;


        /// <summary>
        /// Loaded through AvatarManager by loadReferences and released by unloadReferences.
        /// </summary>
        [SerializeField] private List<Texture2DReference> m_aoTextureReferences = new List<Texture2DReference>();

        public BasketTeamData m_oData;

        /// <summary>
        /// Looks up team_&lt;abbreviation&gt; in the nba translation table and falls back to
        /// m_sName when the lookup yields null. ShortName does the same with a _short suffix and
        /// also falls back to the full m_sName.
        /// </summary>
        public string DisplayName => Localization.getTranslation("nba", $"team_{m_sAbbreviation}") ?? m_sName;

        public string ShortName => Localization.getTranslation("nba", $"team_{m_sAbbreviation}_short") ?? m_sName;

        /// <summary>
        /// Returns one entry per member in member order, so entry i matches m_aoMembers[i].
        /// </summary>
        public List<AvatarData> getAvatars()
        {
            List<AvatarData> aoAvatarData = new List<AvatarData>();

            for (int iMemberIndex = 0; iMemberIndex < m_oData.m_aoMembers.Length; iMemberIndex++)
            {
                aoAvatarData.Add(SceneSingleton<AvatarManager>.Instance
                    .getAvatar(m_oData.m_aoMembers[iMemberIndex].m_iAvatarUniqueId));
            }

            return aoAvatarData;
        }

        /// <summary>
        /// Prefers the optional short name and uses m_sAbbreviation when the short name is null or
        /// empty.
        /// </summary>
        public string getAbreviation()
        {
            if (!Utils.isNullOrEmpty(m_sShortName))
            {
                return m_sShortName;
            }

            return m_sAbbreviation;
        }

        /// <summary>
        /// InitAvatar runs before either branch. A known member gets its stored data and shirt
        /// number, spaced by the current jersey's m_fNumbersSeparation. An unknown id logs a
        /// warning and gets a randomized look instead. Clothing is applied in both cases, and the
        /// member's extra control values, when present, are set after it.
        /// </summary>
        public void setAvatar(int _iMemberIndex, SuperAvatar _oSuperAvatar)
        {
            _oSuperAvatar.InitAvatar();

            if (SceneSingleton<AvatarManager>.Instance.existsAvatar(m_oData.m_aoMembers[_iMemberIndex].m_iAvatarUniqueId))
            {
                AvatarData avatar = SceneSingleton<AvatarManager>.Instance
                    .getAvatar(m_oData.m_aoMembers[_iMemberIndex].m_iAvatarUniqueId);

                // Finally, set the data
                _oSuperAvatar.SetAvatarData(avatar);

                _oSuperAvatar.setPlayerNumber(avatar.m_iNumber, m_iTeamUniqueId,
                    m_oData.m_iJerseyIndex, m_aoJerseys[m_oData.m_iJerseyIndex].m_fNumbersSeparation);
            }
            else
            {
                Debug.LogWarning("Player not found (team - number): " + m_sName + " - " + _iMemberIndex);

                SceneSingleton<AvatarRandomizer>.Instance.randomizeAvatarByName("", _oSuperAvatar, false, true);
            }

            setAvatarClothing(_iMemberIndex, _oSuperAvatar);

            if (m_oData.m_aoMembers[_iMemberIndex].m_aoExtraData != null)
            {
                _oSuperAvatar.setControlValues(m_oData.m_aoMembers[_iMemberIndex].m_aoExtraData);
            }
        }
        /// <summary>
        /// Only the team's current jersey texture is used; the member index plays no part. If the
        /// avatar has an AvatarTextureController, it is asked to render again after the team
        /// texture is set.
        /// </summary>
        public void setAvatarClothing(int _iMemberIndex, SuperAvatar _oSuperAvatar)
        {
            Texture oTexture = m_aoJerseys[m_oData.m_iJerseyIndex].m_oTexture;
            _oSuperAvatar.SetTeamData(oTexture);
            _oSuperAvatar.GetComponent<AvatarTextureController>()?.renderTexture();
        }

        public Sprite getIcon()
        {
            return m_oIcon;
        }

        public Sprite getLogoSprite()
        {
            return m_aoLogos[m_oData.m_iCurrentLogoIndex].m_oLogo;
        }

        public TeamLogo getLogo()
        {
            return m_aoLogos[m_oData.m_iCurrentLogoIndex];
        }

        /// <summary>
        /// Keeps logos that need no unlock, plus those whose unlock id is in the save's unlocked
        /// list, in their original order.
        /// </summary>
        public List<TeamLogo> getUnlockedLogos()
        {
            return m_aoLogos
                .Where(oLogo => Utils.isNullOrEmpty(oLogo.m_sUnlockID) ||
                                SaveManager.saveData.m_aoUnlockedUnlockables.Contains(oLogo.m_sUnlockID)).ToList();
        }

        public Texture getJersey()
        {
            return m_aoJerseys[m_oData.m_iJerseyIndex].m_oTexture;
        }

        /// <summary>
        /// MemberwiseClone copies references, so the clone shares m_oData, the jersey and logo
        /// lists and the materials with the source team.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Walks from the current jersey in the direction of _iDelta and picks the first unlocked
        /// one, wrapping around; the current jersey itself is never re-tested. With 4 jerseys,
        /// index 3 and delta +1, the first candidate is (3+1+4)%4 = 0. With index 0 and delta -1,
        /// it is (0-1+4)%4 = 3. If no other jersey is unlocked, or there is only one jersey, the
        /// index stays unchanged.
        /// </summary>
        public void setJersey(int _iDelta)
        {
            for (int i = 1; i < m_aoJerseys.Count; i++)
            {
                int iNewValue = (m_oData.m_iJerseyIndex + (_iDelta * i) + m_aoJerseys.Count) % m_aoJerseys.Count;
                if (GameUtils.checkUnlock(m_aoJerseys[iNewValue].m_sUnlockID))
                {
                    m_oData.m_iJerseyIndex = iNewValue;

                    return;
                }
            }
        }

        public void loadReferences()
        {
            foreach (Texture2DReference oTextureReference in m_aoTextureReferences)
            {
                oTextureReference.load(SceneSingleton<AvatarManager>.Instance);
            }
        }

        public void unloadReferences()
        {
            foreach (Texture2DReference oTextureReference in m_aoTextureReferences)
            {
                oTextureReference.unload();
            }
        }

        /// <summary>
        /// Teams with division NONE are the ones BasketTeamManager leaves out of its conference
        /// lists.
        /// </summary>
        public bool isSpecial()
        {
            return m_eDivision == eDivision.NONE;
        }
    }
}
