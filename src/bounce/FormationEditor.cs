/*
 * Editor for building team formations, storing normalized marker positions per court zone and per
 * side (attack or defense) in a FormationData. Start creates five player markers and five opponent
 * markers and selects the zone at the court origin. Dragging a marker goes through
 * positionUpdated, which writes the normalized position into the data and returns the stored
 * position so the marker lands there. With mirror mode on, each edit is also copied into mirrored
 * zones. Opponents are drawn from the inverse zone on the opposite side with x flipped. Save and
 * load write and read the same three-item array in the persistent data folder.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace bounce
{
    public class FormationEditor : MonoBehaviour
    {
        public Transform        m_oPlayersParent;
        public GameObject       m_oFormationPosition;
        public FormationCourt   m_oFormationCourt;
        public GameObject       m_oSelectedZoneVisual;
        public Material         m_oMaterialAttack;
        public Material         m_oMaterialDefense;
        public TMP_InputField   m_oFormationName;
        public TMP_InputField   m_oAttackOrDefense;
        public TMP_Text         m_oButtonAttackOrDefenseText;

        public GameObject       m_oOpponentPlayers;
        public TMP_Text         m_oButtonShowOpponentsText;
        public TMP_Text         m_oButtonSnapToGridText;
        public TMP_Text         m_oButtonMirrorModeText;
        public TMP_Dropdown     m_oDropDownNumPlayers;

        /// <summary>
        /// Fixed at five slots. Loops that use m_playersInCourt touch only the first slots.
        /// </summary>
        private FormationPosition[] m_aoPositions           = new FormationPosition[5];
        private FormationPosition[] m_aoOpponentPositions   = new FormationPosition[5];
        /// <summary>
        /// Null until the first buttonCopy. Holds marker local positions in court units, not
        /// normalized values.
        /// </summary>
        private Vector3[]           m_aoPositionsMemory;
        private bool                m_bAttack;
        private Vector2Int          m_vSelectedZone;
        /// <summary>
        /// The court's local scale, used as the size for every conversion to and from normalized
        /// coordinates.
        /// </summary>
        private Vector3             m_vCourtSize;
        /// <summary>
        /// -1 means no zone is selected. Drag, copy, paste and refresh all stop early on it.
        /// </summary>
        private int                 m_iSelectedZoneIndex;
        private FormationData       m_oData;
        private string              m_sPath;

        private bool m_bSnapToGrid = true;
        /// <summary>
        /// Set to false in Start and then toggled by buttonMirrorPlayer, so mirror mode starts on
        /// and its label reads "Mirror (On)".
        /// </summary>
        private bool m_bMirrorPlayers;
        // Start is called before the first frame update
        private void Start()
        {
            // Initialize positions
            for (int i = 0; i < 5; ++i)
            {
                GameObject oPlayerPos           = Instantiate(m_oFormationPosition, m_oPlayersParent);
                // The names are zero-padded, so index 3 becomes "Player03".
                oPlayerPos.name                 = string.Format("Player{0:00}", i);
                m_aoPositions[i]                = oPlayerPos.GetComponent<FormationPosition>();
                m_aoPositions[i].setupPlayer(i, this);

                GameObject oOpponentPos         = Instantiate(m_oFormationPosition, m_oOpponentPlayers.transform);
                oOpponentPos.name               = string.Format("Opponent{0:00}", i);
                m_aoOpponentPositions[i]        = oOpponentPos.GetComponent<FormationPosition>();
                m_aoOpponentPositions[i].setupOpponent(i, this);
            }

            m_bAttack                       = true;
            
            // Gives the court a back-reference to this editor.
            m_oFormationCourt.m_oFormationEditor    = this;
            m_vCourtSize                            = m_oFormationCourt.transform.localScale;

            // initialize data
            m_oData     = ScriptableObject.CreateInstance<FormationData>();

            // Selects the zone containing the court centre and draws its markers once the data
            // exists.
            selectZoneAtPosition(Vector3.zero);

            m_bMirrorPlayers = false;
            buttonMirrorPlayer();
        }

        public void buttonSwitchAttackDefense()
        {
            // Flips which side is edited. Opponents then show the inverse zone's other side.
            m_bAttack = !m_bAttack;
            updateSelectedZone();
        }

        /// <summary>
        /// Converts a court-space point to normalized coordinates and stores its zone index, even
        /// when the index is -1, before redrawing.
        /// </summary>
        public void selectZoneAtPosition(Vector3 position)
        {
            Vector3 normalizedPos   = FormationData.toNormalized(position, m_vCourtSize);

            m_iSelectedZoneIndex    = FormationData.getZoneIndexFor(normalizedPos, false);
            updateSelectedZone();
        }

        private void updateSelectedZone()
        {
            // Leaves the markers where they are when no zone is selected.
            if (m_iSelectedZoneIndex == -1)
            {
                return;
            }

            FormationData.Zone oZone        = m_oData.m_aoZones[m_iSelectedZoneIndex];
            // The opponents' view of this zone is stored in its inverse zone.
            FormationData.Zone oOtherZone   = m_oData.m_aoZones[FormationData.getInverseZoneIndex(m_iSelectedZoneIndex)];

            m_oButtonAttackOrDefenseText.text   = m_bAttack ? "Switch to Defense" : "Switch to Attack";
            m_oAttackOrDefense.text             = m_bAttack ? "Attack" : "Defense";

            Vector3[]   aoPositions         = m_bAttack ? oZone.m_aoAttack : oZone.m_aoDefense;
            Vector3[]   aoOtherZonePositions= m_bAttack ? oOtherZone.m_aoDefense : oOtherZone.m_aoAttack;

            // Zone bounds are normalized. Scaling x and z by the court size gives court units, the
            // visual is flattened to y 0, and its height is fixed at 25.
            Vector3     vTransformedCenter  = oZone.m_oBounds.center;
            Vector3     vTransformedSize    = oZone.m_oBounds.size;
            vTransformedCenter.x    *= m_vCourtSize.x;
            vTransformedCenter.y    = 0.0f;
            vTransformedCenter.z    *= m_vCourtSize.z;
            vTransformedSize.x      *= m_vCourtSize.x;
            vTransformedSize.y      = 25.0f;
            vTransformedSize.z      *= m_vCourtSize.z;

            m_oSelectedZoneVisual.transform.localPosition   = vTransformedCenter;
            m_oSelectedZoneVisual.transform.localScale      = vTransformedSize;
            UnityUtils.setMaterial(m_oSelectedZoneVisual, m_bAttack ? m_oMaterialAttack : m_oMaterialDefense);

            // Only the first m_playersInCourt markers are activated here. Hiding the rest is done
            // by ToggleMaxPlayers.
            for (int i = 0; i < m_oData.m_playersInCourt; ++i)
            {
                // Show positions
                m_aoPositions[i].gameObject.SetActive(true);
                m_aoOpponentPositions[i].gameObject.SetActive(true);

                m_aoPositions[i].transform.localPosition = FormationData.fromNormalized(aoPositions[i], m_vCourtSize);

                Vector3 vOpponentsNormalized        = aoOtherZonePositions[i];
                // Opponent positions are stored in the inverse zone's own frame, so x is negated
                // to face the other way.
                vOpponentsNormalized.x              *= -1.0f;

                // If player i has a mirrored partner j, the opponent takes its own x and y but j's
                // z. For example, with i=0 and j=1, opponent 0 is placed at (-x0, y0, z1).
                Nullable<int> oMirroredZ            = FormationData.getMirrored(i, FormationData.m_aoMirroredPlayers, true);
                if (oMirroredZ != null)
                {
                    int iMirroredPlayerIndex        = oMirroredZ ?? default;
                    vOpponentsNormalized.z          = aoOtherZonePositions[iMirroredPlayerIndex].z;
                }

                m_aoOpponentPositions[i].transform.localPosition = FormationData.fromNormalized(vOpponentsNormalized, m_vCourtSize);
            }
        }

        public Vector3 positionUpdated(int _iPlayerIndex, Vector3 _v3NewPosition, bool _bIsOpponent)
        {
            // Opponent markers edit the inverse zone, and the same inverse side is used for
            // bIsAttack below.
            int iZoneIndex          = _bIsOpponent ? FormationData.getInverseZoneIndex(m_iSelectedZoneIndex) : m_iSelectedZoneIndex;
            if (iZoneIndex == -1)
            {
                // With no valid zone, the dragged marker snaps to the local origin.
                return Vector3.zero;
            }

            Vector3 vLocalPosition  = FormationData.toNormalized(_v3NewPosition, m_vCourtSize);

            // Negates x for opponents before storing so data stays in the inverse zone's own
            // frame. The same negation after setPosition brings the value back to this view.
            vLocalPosition.x        *= _bIsOpponent ? -1.0f : 1.0f;
            bool bIsAttack          = _bIsOpponent ? !m_bAttack : m_bAttack;
            // setPosition returns the stored normalized value, snapped when m_bSnapToGrid is set,
            // so the marker is placed where the data says.
            vLocalPosition          = m_oData.setPosition(iZoneIndex, _iPlayerIndex, vLocalPosition, bIsAttack, m_bSnapToGrid);

            vLocalPosition.x        *= _bIsOpponent ? -1.0f : 1.0f;
            Vector3 vTransformed    = FormationData.fromNormalized(vLocalPosition, m_vCourtSize);

            if (m_bMirrorPlayers)
            {
                // Mirroring runs after the main write so it copies the value just stored.
                modifyMirrorZonePlayers(iZoneIndex, bIsAttack);
            }

            return vTransformed;
        }


        /// <summary>
        /// Copies all players of the edited zone into its mirrored zone. It then does the same for
        /// the inverse zone on the opposite side, so the opponent view stays mirrored as well.
        /// </summary>
        private void modifyMirrorZonePlayers(int _iZoneIndex, bool _bAttack)
        {
            Nullable<int> oMirrorZoneIndex = FormationData.getMirrored(_iZoneIndex, FormationData.m_aoMirroredZones, true);
            if (oMirrorZoneIndex != null)
            {
                int iMirrorZoneIndex= oMirrorZoneIndex ?? default;
                modifyMirrorZonePlayers(_iZoneIndex, iMirrorZoneIndex, _bAttack);
            }

            //We need to change for the opponents aswell its inverse attack and inverse zone
            int iInverseZoneIndex   = FormationData.getInverseZoneIndex(_iZoneIndex);

            oMirrorZoneIndex        = FormationData.getMirrored(iInverseZoneIndex, FormationData.m_aoMirroredZones, true);
            if (oMirrorZoneIndex != null)
            {
                int iMirrorZoneIndex= oMirrorZoneIndex ?? default;
                modifyMirrorZonePlayers(iInverseZoneIndex, iMirrorZoneIndex, !_bAttack);
            }
        }

        private void modifyMirrorZonePlayers(int _iZoneIndex, int _iMirrorZoneIndex , bool _bAttack)
        {
            // Mirror copies always go through the non-opponent path.
            for (int i = 0; i < m_oData.m_playersInCourt; ++i)
            {
                modifyMirrorZonePlayer(i, _iZoneIndex, _iMirrorZoneIndex, _bAttack, false);
            }
        }

        private void modifyMirrorZonePlayer(int iPlayerIndex, int iZoneIndex, int iMirrorZoneIndex, bool bAttack, bool _bIsOpponent)
        {
            //get player index - KISS
            Nullable<int> oMirrorPlayerIndex    = FormationData.getMirrored(iPlayerIndex, FormationData.m_aoMirroredPlayers, true);
            // A player without a mirrored partner is written to its own slot in the mirror zone.
            int iMirrorPlayerIndex              = oMirrorPlayerIndex != null ? oMirrorPlayerIndex ?? default : iPlayerIndex;

            Vector3 vPostion                    = m_oData.getPlayerRelativePosition(iZoneIndex, iPlayerIndex, bAttack);
            // Negating z mirrors across the court's length. For example, (0.3, 0, 0.2) in the
            // edited zone becomes (0.3, 0, -0.2) in the mirror zone.
            vPostion.z                          *= -1.0f;


            m_oData.setPosition(iMirrorZoneIndex, iMirrorPlayerIndex, vPostion, bAttack, m_bSnapToGrid);
        }

        /// <summary>
        /// Reads the file of the typed name (see buttonSave) into the formation and moves the
        /// markers to its positions.
        /// </summary>
        public void buttonLoad()
        {
            // Files are named after the typed name and read from Application.persistentDataPath.
            // File.OpenRead throws if no such file exists.
            m_sPath = Path.Combine(Application.persistentDataPath, m_oFormationName.text + ".formation");
            FormationData oLoaded = ScriptableObject.CreateInstance<FormationData>();
            using (FileStream oStream = File.OpenRead(m_sPath))
            {
                // The item indices must match the array order written by buttonSave.
                object[] aoData = (object[])new BinaryFormatter().Deserialize(oStream);
                oLoaded.m_aoZones = (FormationData.Zone[])aoData[0];
                oLoaded.name = (string)aoData[1];
                oLoaded.m_playersInCourt = (int)aoData[2];
            }
            // Copies into the existing data object instead of replacing it, then redraws the
            // selected zone.
            m_oData.copyDataFrom(oLoaded);
            updateSelectedZone();
        }

        /// <summary>
        /// Writes the formation's zones, the typed name and its players in court, what
        /// FormationData.copyDataFrom takes, to a file of that name.
        /// </summary>
        public void buttonSave()
        {
            // File.Create replaces any existing file of the same name.
            m_sPath = Path.Combine(Application.persistentDataPath, m_oFormationName.text + ".formation");
            using (FileStream oStream = File.Create(m_sPath))
            {
                new BinaryFormatter().Serialize(oStream, new object[] { m_oData.m_aoZones, m_oFormationName.text, m_oData.m_playersInCourt });
            }
        }

        public void buttonCopy()
        {
            if (m_iSelectedZoneIndex == -1)
            {
                return;
            }

            if (m_aoPositionsMemory == null)
            {
                m_aoPositionsMemory = new Vector3[5];
            }

            // Copies all five player markers, whatever the player count. Opponents are not copied.
            for (int i = 0; i < m_aoPositions.Length; ++i)
            {
                m_aoPositionsMemory[i] = m_aoPositions[i].transform.localPosition;
            }
        }

        public void buttonPaste()
        {
            if (m_iSelectedZoneIndex == -1 || m_aoPositionsMemory == null)
            {
                return;
            }

            // Positions are absolute court positions, so a paste into another zone places the
            // markers at the same court spots. Pasted values are not snapped.
            for (int i = 0; i < m_aoPositionsMemory.Length; ++i)
            {
                Vector3 vPosition   = m_aoPositionsMemory[i];
                vPosition           = FormationData.toNormalized(vPosition, m_vCourtSize);

                m_oData.setPosition(m_iSelectedZoneIndex, i, vPosition, m_bAttack, false);
            }

            updateSelectedZone();
        }

        public void buttonAutoFormation()
        {
            m_oData.autoFormation();
            updateSelectedZone();
        }

        public void buttonShowOpponents()
        {
            m_oOpponentPlayers.SetActive(!m_oOpponentPlayers.activeSelf);
            m_oButtonShowOpponentsText.text = m_oOpponentPlayers.activeSelf ? "Hide Opponents" :"Show Opponents";
        }

        public void buttonSnapToGrid()
        {
            m_bSnapToGrid                       = !m_bSnapToGrid;
            m_oButtonSnapToGridText.text        = m_bSnapToGrid ? "Snap To Grid" :"Don't Snap To Grid";
        }

        public void buttonMirrorPlayer()
        {
            m_bMirrorPlayers                    = !m_bMirrorPlayers;
            m_oButtonMirrorModeText.text        = m_bMirrorPlayers ? "Mirror (On)" : "Mirror (Off)";
        }

        public void exchange(int iPlayerA, int iPlayerB)
        {
            // Player numbers arrive one-based, matching the marker labels, and the data uses
            // zero-based indices.
            m_oData.exchange(iPlayerA - 1, iPlayerB - 1);
            updateSelectedZone();
        }

        public void ChangeNumPlayersDropdown(int index)
        {
            // The dropdown lists counts from five down, so index 0 gives 5 players and index 2
            // gives 3.
            m_oData.m_playersInCourt = 5 - index;
            ToggleMaxPlayers(m_oData.m_playersInCourt);

            m_oData.UpdateMaxFormationPositions();
        }

        private void ToggleMaxPlayers(int numPlayers)
        {
            // Indexes the opponent container with the same child index, so both containers are
            // shown or hidden in step.
            for (int i = 0; i< m_oPlayersParent.transform.childCount; i++)
            {
                m_oPlayersParent.GetChild(i).gameObject.SetActive(i < numPlayers);
                m_oOpponentPlayers.transform.GetChild(i).gameObject.SetActive(i < numPlayers);
            }
        }
    }
}
