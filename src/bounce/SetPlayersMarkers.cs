/*
 * When activated, shows or hides player markers on the in-game UI according to _active; nothing
 * happens if that UI is absent.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
public class SetPlayersMarkers :Behavior
{
    [SerializeField]
    bool _active;

    public override void activate()
    {
        base.activate();        

        InGameUI inGameUI = SceneSingleton<InGameUI>.Instance;

        if(inGameUI != null)
        {
            inGameUI.setPlayerMarkersVisibility(_active);
        }
    }
}
}
