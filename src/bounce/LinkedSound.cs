/*
 * On each update, polls the listed state transitions in order and plays the named sound at the
 * first that fires, stopping there so one update plays it once.
 */
using UnityEngine;

namespace bounce
{
public class LinkedSound : Behavior
{
    [SerializeField] private StateTransition[] m_transitionsToCheck;
    [SerializeField] private string m_sound;

    public override void update()
    {
        base.update();

        for (int i = 0; i < m_transitionsToCheck.Length; i++)
        {
            StateTransition stateTransition = m_transitionsToCheck[i];
            if (stateTransition.update())
            {
                SceneSingleton<AudioManager>.Instance.playSoundUnitByName(this.m_sound);
                break;
            }
        }
    }
}
}
