/*
 * Lets an extra controller join a running match by taking over a player who isn't
 * human-controlled. Start records which player indexes already play. Each frame, Update asks the
 * input manager for a joining index. When that index is new and marked as playing, it disables
 * joining and picks a team slot with SetPlayerToControl. JoinPlayerInEmptyTeam then hands the slot
 * over, adds an input entry to the match settings and re-enables joining. Indexes handled this way
 * are remembered, so each one joins once.
 */
using Gridly;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
public class NewPlayerJoins : MonoBehaviour
{
    /// <summary>
    /// Passed to the input manager every frame, so changing it in the inspector at runtime takes
    /// effect on the next Update.
    /// </summary>
    public bool m_bAllowJoins;
    public Transform m_oSelector;

    /// <summary>
    /// Player chosen by SetPlayerToControl and consumed by JoinPlayerInEmptyTeam in the same
    /// Update.
    /// </summary>
    private PlayerEntity m_oNonSelectedPlayer;
    private List<PlayerEntity> m_aoNonSelectedPlayers = new List<PlayerEntity>();

    /// <summary>
    /// Player indexes already in the match; a joining index found here is ignored.
    /// </summary>
    private List<int> m_aiPlayerIndexes = new List<int>();
    private Transform m_oSelectedPlayerTransform;
    private int m_iCurrentPlayer;
    private int m_iJoiningPlayerIndex;

    public GameObject m_oText;

    // Start is called before the first frame update
    void Start()
    {
        SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(m_bAllowJoins);
        List<int> playerIndexes = Utils.toList(SceneSingleton<RewiredManager>.Instance.m_playingPlayers);
        // When the first playing slot holds -1, index 0 alone is treated as present; otherwise
        // every entry other than -1 is recorded, e.g. {2, -1, 0} gives [2, 0].
        if (playerIndexes[0]==-1)
            m_aiPlayerIndexes.Add(0);
        else
        {
            for (int i = 0; i < playerIndexes.Count; i++)
            {
                if (playerIndexes[i] != -1)
                    m_aiPlayerIndexes.Add(playerIndexes[i]);
            }
        }

        ToggleVisuals(false);
    }

    // Update is called once per frame
    void Update()
    {
        SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(m_bAllowJoins);
        m_iJoiningPlayerIndex = SceneSingleton<RewiredManager>.Instance.GetJoiningPlayerIndex();
        
        // Indexes already present, and ones whose playing slot still holds -1, are skipped.
        if (m_aiPlayerIndexes.Contains(m_iJoiningPlayerIndex)) return;

        if (SceneSingleton<RewiredManager>.Instance.m_playingPlayers[m_iJoiningPlayerIndex] == -1) return;

        // Joining is closed while a slot is picked and handed over, and reopened at the end of
        // JoinPlayerInEmptyTeam.
        SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(false);
        SetPlayerToControl();
        JoinPlayerInEmptyTeam(m_iJoiningPlayerIndex);

    }

    /// <summary>
    /// A team without humans supplies its first player as the default choice, with team 0 checked
    /// first. Humans are then counted per team. The team with fewer humans, ties going to team 0,
    /// gives the player at the index equal to its human count, which assumes humans fill the first
    /// slots. Example: team 0 with 1 human and team 1 with 0 picks team 1's player 0. When the team
    /// with fewer humans already has 3 or more, the default stands.
    /// </summary>
    void SetPlayerToControl()
    {
        m_oNonSelectedPlayer = null;

        TeamEntity team1 = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0];
        TeamEntity team2 = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1];
        int humanPlayers1 = 0;
        int humanPlayers2 = 0;
        if (!team1.isHumanTeam())
            m_oNonSelectedPlayer = team1.m_aoPlayers[0];
        else if (!team2.isHumanTeam())
            m_oNonSelectedPlayer = team2.m_aoPlayers[0];

        List<PlayerEntity> players1 = Utils.toList(team1.m_aoPlayers);
        for (int i = 0; i < players1.Count; i++)
        {
            if (players1[i].isHuman())
                humanPlayers1++;
            
        }


        List<PlayerEntity> players2 = Utils.toList(team2.m_aoPlayers);
        for (int i = 0; i < players2.Count; i++)
        {
            if (players2[i].isHuman())
                humanPlayers2++;
        }

        if(humanPlayers1<=humanPlayers2 && humanPlayers1<3)
        {
            m_oNonSelectedPlayer = players1[humanPlayers1];
        }
        else if(humanPlayers2<humanPlayers1 && humanPlayers2 < 3)
        {
            m_oNonSelectedPlayer = players2[humanPlayers2];
        }
    }

    void JoinPlayerInEmptyTeam(int _iJoiningPlayerIndex)
    {        
        Debug.Log($"AHORA {_iJoiningPlayerIndex} ESTA JUGANDO");
            
            PlayerEntity tempNonSelectedPlayer = m_oNonSelectedPlayer;
            // m_iJoiningPlayerIndex holds the same value as the parameter here, since Update
            // stores it just before the call.
            tempNonSelectedPlayer.m_oMyTeam.setPlayerControl(tempNonSelectedPlayer, m_iJoiningPlayerIndex);

            TeamEntity team = tempNonSelectedPlayer.m_oMyTeam;
            BasketMatchSettings settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
            // Match settings keep one input array per team. It is replaced with a copy one entry
            // longer, whose new last entry gives the joiner preset 1 controls with sprint toggling
            // off.
            if (team.m_iTeamIndex == 0)
            {
                var oldArray = settings.m_aoPlayerInputsForTeam0;
                var newArray = new BasketMatchSettings.PlayerInput[oldArray.Length + 1];
                System.Array.Copy(oldArray, newArray, oldArray.Length);
                newArray[oldArray.Length] = new BasketMatchSettings.PlayerInput
                { 
                    m_iPlayerId = _iJoiningPlayerIndex,
                    m_iControlMode = BasketMatchSettings.eControlMode.Preset_1,
                    m_bSprintToggle = false
                };
                settings.m_aoPlayerInputsForTeam0 = newArray;
            }
        else
            {
                var oldArray = settings.m_aoPlayerInputsForTeam1;
                var newArray = new BasketMatchSettings.PlayerInput[oldArray.Length + 1];
                System.Array.Copy(oldArray, newArray, oldArray.Length);
                newArray[oldArray.Length] = new BasketMatchSettings.PlayerInput
                {
                    m_iPlayerId = _iJoiningPlayerIndex,
                    m_iControlMode = BasketMatchSettings.eControlMode.Preset_1,
                    m_bSprintToggle = false
                };
                settings.m_aoPlayerInputsForTeam1 = newArray;
            }
            
            // Reopening joining and recording the index lets later Updates accept other
            // controllers while ignoring this one.
            SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(true);
            m_iJoiningPlayerIndex= 0;
            m_aiPlayerIndexes.Add(_iJoiningPlayerIndex);          
    }


    /// <summary>
    /// Shows or hides the selector and its text together; Start hides both.
    /// </summary>
    void ToggleVisuals(bool _bValue)
    {
        m_oSelector.gameObject.SetActive(_bValue);
        m_oText.SetActive(_bValue);
    }

    void FillNonSelectedPlayers()
    {
        m_aoNonSelectedPlayers.Clear();
        List<PlayerEntity> allPlayers = Utils.toList(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[0].m_aoPlayers);
        allPlayers.AddRange(Utils.toList(StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[1].m_aoPlayers));

        for (int i = 0; i < allPlayers.Count; i++)
        {
            if (!allPlayers[i].isHuman())
            {
                m_aoNonSelectedPlayers.Add(allPlayers[i]);
            }
        }
    }

    void CheckInputs(int _iJoiningPlayerIndex)
    {
        if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_iJoiningPlayerIndex, "UICancel"))
        {
            SceneSingleton<RewiredManager>.Instance.PlayerLeaves(_iJoiningPlayerIndex);
            SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(true);
            m_aoNonSelectedPlayers.Clear();
            return;
        }

        if(SceneSingleton<RewiredManager>.Instance.GetActionDown(_iJoiningPlayerIndex, "UILeft"))
        {
            Debug.Log("left");
            m_iCurrentPlayer -= 1;
            if (m_iCurrentPlayer < 0)
                m_iCurrentPlayer = m_aoNonSelectedPlayers.Count - 1;
            
        }

        if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_iJoiningPlayerIndex, "UIRight"))
        {
            Debug.Log("right");
            m_iCurrentPlayer = (m_iCurrentPlayer + 1) % m_aoNonSelectedPlayers.Count;            
           
        }

        if(SceneSingleton<RewiredManager>.Instance.GetActionDown(_iJoiningPlayerIndex, "UISubmit") && m_oSelectedPlayerTransform!=null)
        {
            Debug.Log($"AHORA {_iJoiningPlayerIndex} ESTA JUGANDO");
            PlayerEntity oldPlayer = m_aoNonSelectedPlayers[m_iCurrentPlayer];
            oldPlayer.m_oMyTeam.setPlayerControl(oldPlayer, m_iJoiningPlayerIndex);
            
            SceneSingleton<RewiredManager>.Instance.AllowPlayerJoining(true);
            m_iCurrentPlayer = 0;
            m_oSelectedPlayerTransform = null;
            m_iJoiningPlayerIndex = 0;
            m_aiPlayerIndexes.Add(_iJoiningPlayerIndex);
            ToggleVisuals(false);
            return;
        }

        m_oSelectedPlayerTransform = m_aoNonSelectedPlayers[m_iCurrentPlayer].transform;
        Debug.Log($"currentPlayer {m_iCurrentPlayer}");        
    }

    void MoveVisuals()
    {
        if (m_oSelectedPlayerTransform == null) return;
        Vector3 temp = m_oText.transform.position;
        temp.x = SceneSingleton<CameraManager>.Instance.getCamera().transform.position.x;
        m_oText.transform.position = temp;

        Vector3 temp2 = m_oSelectedPlayerTransform.position;
        temp2.y = m_oSelector.position.y;
        m_oSelector.position = temp2;
    }



}
}
