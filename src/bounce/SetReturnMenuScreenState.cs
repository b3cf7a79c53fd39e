/*
 * Each update copies its menu screen state into a static field shared by all instances.
 */
using UnityEngine;

namespace bounce
{
public class SetReturnMenuScreenState : Behavior
{
    public MenuScreenState m_oMenuState;
    public static MenuScreenState m_oReturnScreenState;

    public override void update()
    {
        base.update();

        m_oReturnScreenState = m_oMenuState;
    }
}
}
