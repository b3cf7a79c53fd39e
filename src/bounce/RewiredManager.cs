using Rewired;

namespace bounce
{
    /// <summary>
    /// The game's reads of the input layer. A game player index is the Rewired player of the same
    /// id.
    /// </summary>
    public class RewiredManager : SceneSingleton<RewiredManager>
    {
        public bool GetActionDown(int _iPlayer, string _sAction)
        {
            return ReInput.players.GetPlayer(_iPlayer).GetButtonDown(_sAction);
        }

        public bool GetActionDownAnyPlayer(string _sAction)
        {
            for (int i = 0; i < ReInput.players.playerCount; i++) if (GetActionDown(i, _sAction)) return true;
            return false;
        }

        public bool GetActionDownAnyController(string _sAction)
        {
            return GetActionDownAnyPlayer(_sAction);
        }
    }
}
