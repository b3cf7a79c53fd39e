/*
 * Copies the four team-selection settings held by this timed event into the static
 * PickTeamUI.m_oConfig when it plays, after the base play has run; PickTeamUI.OnEnable and Update
 * read these values.
 */
namespace bounce
{
    public class ConfigurePickTeamUI : TimedEvent
    {
        public bool m_bCanSelectTeamLeft;
        public int m_iRequiredPadsTeamLeft;
        public bool m_bCanSelectTeamRight;
        public int m_iRequiredPadsTeamRight;

        public override void play()
        {
            base.play();

            PickTeamUI.m_oConfig.m_bCanSelectTeamLeft = m_bCanSelectTeamLeft;
            PickTeamUI.m_oConfig.m_bCanSelectTeamRight = m_bCanSelectTeamRight;
            PickTeamUI.m_oConfig.m_iRequiredPadsTeamLeft = m_iRequiredPadsTeamLeft;
            PickTeamUI.m_oConfig.m_iRequiredPadsTeamRight = m_iRequiredPadsTeamRight;
        }
    }
}
