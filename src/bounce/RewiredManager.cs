using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// The game's reads of the input layer. Each Rewired player stands for one device (pads 0-3,
    /// "Keyboard1"); a game player index is a slot of m_playingPlayers that holds the Rewired
    /// player who joined into it, or -1. Slot 0 is the menu player, taken by the first button
    /// pressed once the splash screen is reached.
    /// </summary>
    public class RewiredManager : SceneSingleton<RewiredManager>
    {
        // ================================================================ //
        // CONSTANTS
        // ================================================================ //

        const int MAX_PLAYERS = 4;
        const string JOIN_ACTION = "UISubmit";

        // Strength and seconds of each eVibrate, in its order.
        static readonly float[] VIBRATION_LEVELS = { 0.25f, 0.5f, 1f, 0.5f, 1f };
        static readonly float[] VIBRATION_SECONDS = { 0.1f, 0.2f, 0.3f, 0.3f, 0.5f };

        enum eRead { HELD, DOWN, UP, REPEATING }

        // ================================================================ //
        // INSTANCE
        // ================================================================ //

        /// <summary>Rewired player id playing in each game player slot, -1 when the slot is free.</summary>
        public int[] m_playingPlayers = { -1, -1, -1, -1 };
        /// <summary>While true, a playing player whose controllers are all gone stays and is reported missing instead of leaving.</summary>
        public bool m_requirePlayers;

        private bool m_bAllowJoining;
        private bool m_bUseAllRewiredGamePlayers;
        private bool m_bSplashScreenReached;
        private int m_iJoiningPlayerIndex;
        private float m_fLockedUntil;
        private int[] m_aiLockedUntilFrame = new int[MAX_PLAYERS];

        // ================================================================ //
        // SET UP
        // ================================================================ //

        public void Initialize()
        {
            for (int i = 0; i < MAX_PLAYERS; i++) { m_playingPlayers[i] = -1; m_aiLockedUntilFrame[i] = 0; }
            m_requirePlayers = m_bAllowJoining = m_bUseAllRewiredGamePlayers = m_bSplashScreenReached = false;
            m_iJoiningPlayerIndex = 0;
            m_fLockedUntil = 0f;
        }

        /// <summary>
        /// Once a frame: drops players who lost their controllers, gives the menu player slot to the
        /// first button after the splash screen, and lets a join press take a free slot.
        /// </summary>
        public void UpdateInputs()
        {
            CheckPlayersAndControllers();
            for (int iRewired = 0; iRewired < ReInput.players.playerCount; iRewired++)
            {
                if (Array.IndexOf(m_playingPlayers, iRewired) != -1) continue;
                Player oPlayer = ReInput.players.GetPlayer(iRewired);
                if (m_bSplashScreenReached && !HasMenuPlayer() && oPlayer.GetAnyButtonDown()) join(0, iRewired);
                else if (m_bAllowJoining && oPlayer.GetButtonDown(JOIN_ACTION))
                {
                    int iSlot = Array.IndexOf(m_playingPlayers, -1);
                    if (iSlot != -1) join(iSlot, iRewired);
                }
            }
        }

        /// <summary>
        /// Players without controllers leave unless players are required; a required player is
        /// missing until a free controller's join press takes its slot.
        /// </summary>
        public void CheckPlayersAndControllers()
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                if (!isMissing(i)) continue;
                if (!m_requirePlayers) { PlayerLeaves(i); continue; }
                for (int iRewired = 0; iRewired < ReInput.players.playerCount; iRewired++)
                {
                    if (Array.IndexOf(m_playingPlayers, iRewired) == -1 && ReInput.players.GetPlayer(iRewired).GetButtonDown(JOIN_ACTION)) { join(i, iRewired); break; }
                }
            }
        }

        public void splashScreenReached() { m_bSplashScreenReached = true; }

        // ================================================================ //
        // JOINING
        // ================================================================ //

        public void AllowPlayerJoining(bool _bAllow) { m_bAllowJoining = _bAllow; }

        /// <summary>While players are required, ones that lose their controllers are missing rather than gone.</summary>
        public void RequirePlayingPlayers(bool _bRequire) { m_requirePlayers = _bRequire; }

        /// <summary>With true every playing player drives the menu player's reads.</summary>
        public void UseAllRewiredGamePlayers(bool _bUseAll) { m_bUseAllRewiredGamePlayers = _bUseAll; }

        public void PlayerLeaves(int _iPlayer) { m_playingPlayers[_iPlayer] = -1; }

        public bool IsPlayerJoined(int _iPlayer) { return _iPlayer >= 0 && _iPlayer < MAX_PLAYERS && m_playingPlayers[_iPlayer] != -1; }

        public bool HasMenuPlayer() { return m_playingPlayers[0] != -1; }

        /// <summary>The slot of the player who joined last.</summary>
        public int GetJoiningPlayerIndex() { return m_iJoiningPlayerIndex; }

        public int GetPlayerCount()
        {
            int iCount = 0;
            for (int i = 0; i < MAX_PLAYERS; i++) if (m_playingPlayers[i] != -1) iCount++;
            return iCount;
        }

        public bool MissingRequiredPlayers()
        {
            if (!m_requirePlayers) return false;
            for (int i = 0; i < MAX_PLAYERS; i++) if (isMissing(i)) return true;
            return false;
        }

        /// <summary>Joins the Rewired player without a press (debug set-ups) and returns its slot, -1 when all are taken.</summary>
        public int PlayerJoinsDebug(int _iRewiredPlayer)
        {
            int iSlot = Array.IndexOf(m_playingPlayers, _iRewiredPlayer);
            if (iSlot != -1) return iSlot;
            iSlot = Array.IndexOf(m_playingPlayers, -1);
            if (iSlot != -1) join(iSlot, _iRewiredPlayer);
            return iSlot;
        }

        /// <summary>The Rewired player of a game player, null when the slot is free.</summary>
        public Player GetPlayer(int _iPlayer) { return IsPlayerJoined(_iPlayer) ? ReInput.players.GetPlayer(m_playingPlayers[_iPlayer]) : null; }

        private void join(int _iSlot, int _iRewiredPlayer)
        {
            m_playingPlayers[_iSlot] = _iRewiredPlayer;
            m_iJoiningPlayerIndex = _iSlot;
            SceneSingleton<EventManager>.Instance?.TriggerEvent("PlayerJoined");
        }

        private bool isMissing(int _iPlayer)
        {
            Player oPlayer = GetPlayer(_iPlayer);
            return oPlayer != null && oPlayer.controllers.joystickCount == 0 && !oPlayer.controllers.hasKeyboard;
        }

        // ================================================================ //
        // LOCKS
        // ================================================================ //

        /// <summary>Nothing reads for the given unscaled seconds.</summary>
        public void LockInputs(float _fSeconds) { m_fLockedUntil = Time.unscaledTime + _fSeconds; }

        /// <summary>Locks (or with false unlocks) a game player, -1 for all, for this frame and the given number of frames after it.</summary>
        public void LockPlayerInputs(int _iFrames, int _iPlayer, bool _bLock)
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                if (_iPlayer == -1 || _iPlayer == i) m_aiLockedUntilFrame[i] = _bLock ? Time.frameCount + _iFrames : 0;
            }
        }

        private bool isLocked(int _iRewiredPlayer)
        {
            if (Time.unscaledTime < m_fLockedUntil) return true;
            int iSlot = Array.IndexOf(m_playingPlayers, _iRewiredPlayer);
            return iSlot != -1 && Time.frameCount <= m_aiLockedUntilFrame[iSlot];
        }

        // ================================================================ //
        // READS
        // ================================================================ //

        public bool GetAction(int _iPlayer, string _sAction) { return read(GetPlayer(_iPlayer), eRead.HELD, _sAction); }
        public bool GetActionDown(int _iPlayer, string _sAction) { return read(GetPlayer(_iPlayer), eRead.DOWN, _sAction); }
        public bool GetActionUp(int _iPlayer, string _sAction) { return read(GetPlayer(_iPlayer), eRead.UP, _sAction); }
        public bool GetActionRepeating(int _iPlayer, string _sAction) { return read(GetPlayer(_iPlayer), eRead.REPEATING, _sAction); }

        public bool GetActionDown(List<int> _aiPlayers, string _sAction)
        {
            foreach (int i in _aiPlayers) if (GetActionDown(i, _sAction)) return true;
            return false;
        }

        public bool GetActionAnyPlayer(string _sAction) { return readAnyPlayer(eRead.HELD, _sAction); }
        public bool GetActionDownAnyPlayer(string _sAction) { return readAnyPlayer(eRead.DOWN, _sAction); }
        public bool GetActionRepeatingAnyPlayer(string _sAction) { return readAnyPlayer(eRead.REPEATING, _sAction); }

        public bool GetMenuPlayerAction(string _sAction) { return readMenuPlayer(eRead.HELD, _sAction); }
        public bool GetMenuPlayerActionDown(string _sAction) { return readMenuPlayer(eRead.DOWN, _sAction); }
        public bool GetMenuPlayerActionUp(string _sAction) { return readMenuPlayer(eRead.UP, _sAction); }
        public bool GetMenuPlayerActionRepeating(string _sAction) { return readMenuPlayer(eRead.REPEATING, _sAction); }

        /// <summary>Any Rewired player, joined or not.</summary>
        public bool GetActionDownAnyController(string _sAction)
        {
            for (int i = 0; i < ReInput.players.playerCount; i++) if (read(ReInput.players.GetPlayer(i), eRead.DOWN, _sAction)) return true;
            return false;
        }

        /// <summary>True when the game player pressed the action within the last _fSeconds (unscaled).</summary>
        public bool WasActionPressed(int _iPlayer, string _sAction, float _fSeconds)
        {
            Player oPlayer = GetPlayer(_iPlayer);
            return oPlayer != null && !isLocked(oPlayer.id) && Time.unscaledTime - oPlayer.GetButtonLastTimePressed(_sAction) <= _fSeconds;
        }

        public Vector2 GetStickV2(int _iPlayer, string _sHorizontal, string _sVertical)
        {
            Player oPlayer = GetPlayer(_iPlayer);
            if (oPlayer == null || isLocked(oPlayer.id)) return Vector2.zero;
            return new Vector2(oPlayer.GetAxis(_sHorizontal), oPlayer.GetAxis(_sVertical));
        }

        private bool readAnyPlayer(eRead _eRead, string _sAction)
        {
            for (int i = 0; i < MAX_PLAYERS; i++) if (read(GetPlayer(i), _eRead, _sAction)) return true;
            return false;
        }

        private bool readMenuPlayer(eRead _eRead, string _sAction)
        {
            return m_bUseAllRewiredGamePlayers ? readAnyPlayer(_eRead, _sAction) : read(GetPlayer(0), _eRead, _sAction);
        }

        private bool read(Player _oPlayer, eRead _eRead, string _sAction)
        {
            if (_oPlayer == null || isLocked(_oPlayer.id)) return false;
            switch (_eRead)
            {
                case eRead.HELD: return _oPlayer.GetButton(_sAction);
                case eRead.DOWN: return _oPlayer.GetButtonDown(_sAction);
                case eRead.UP: return _oPlayer.GetButtonUp(_sAction);
                default: return _oPlayer.GetButtonRepeating(_sAction);
            }
        }

        // ================================================================ //
        // VIBRATION
        // ================================================================ //

        /// <summary>Vibrates the game player's pads, if vibration is on in the options.</summary>
        public void vibrate(int _iPlayer, eVibrate _eVibrate)
        {
            Player oPlayer = GetPlayer(_iPlayer);
            if (oPlayer == null || !SaveManager.saveData.m_bVibrationEnabled) return;
            oPlayer.SetVibration(VIBRATION_LEVELS[(int)_eVibrate], VIBRATION_SECONDS[(int)_eVibrate]);
        }
    }
}
