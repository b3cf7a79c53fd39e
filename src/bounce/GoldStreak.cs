/*
 * Tracks which team holds the golden hoop and how many baskets in a row it has made, and turns the
 * extra consecutive baskets into bonus points. scored either hands the gold to the scoring team or
 * extends that team's streak, and updates the court and UI. failed clears the gold when the golden
 * team misses. calculatePoints reads the streak, and deactivate resets the state and both sides'
 * visuals.
 */
using UnityEngine;

namespace bounce
{
    public class GoldStreak : PartyModifier
    {
        private TeamEntity m_oGoldenTeam = null;
        private int m_iStreak = 0;

        public TeamEntity GoldenTeam { get { return m_oGoldenTeam; } }

        public int GetGoldStreak()
        {
            return m_iStreak;
        }

        public override void activate()
        {
            base.activate();
        }

        public override void update()
        {
            base.update();
        }

        public override void scored(PlayerEntity _oPlayer)
        {
            // Another team scored while a team held the gold, so the old holder's court and UI
            // markers are cleared and the scorer gets a strong vibration.
            if ((m_oGoldenTeam != null) && (m_oGoldenTeam != _oPlayer.m_oMyTeam))
            {
                SceneSingleton<CourtManager>.Instance.setNormal(m_oGoldenTeam.m_bLeftOrRightSide);
                SceneSingleton<InGameUI>.Instance.hideGolden(m_oGoldenTeam.m_iTeamIndex);

                SceneSingleton<RewiredManager>.Instance.vibrate(_oPlayer.m_iPlayerId, eVibrate.STRONG);

            }
                
            // A new holder, including the first scorer when nobody holds the gold, restarts the
            // streak at 1. A repeat basket by the holding team adds one.
            if (m_oGoldenTeam != _oPlayer.m_oMyTeam)
            {
                m_iStreak = 1;

                SceneSingleton<AudioManager>.Instance.playSoundUnitByName("GoldenHoop");

                m_oGoldenTeam = _oPlayer.m_oMyTeam;
            }
            else
                m_iStreak++;

            // The court receives the full streak count, while the UI badge is capped at 3.
            SceneSingleton<CourtManager>.Instance.setGolden(m_oGoldenTeam.m_bLeftOrRightSide);
            SceneSingleton<CourtManager>.Instance.setStreak(m_oGoldenTeam.m_bLeftOrRightSide, m_iStreak);

            SceneSingleton<InGameUI>.Instance.showGolden(m_oGoldenTeam.m_iTeamIndex, Mathf.Min(3, m_iStreak));
        }

        public override void failed(PlayerEntity _oPlayer)
        {
            // Only a failed shot by the golden team ends the streak; misses by other teams leave
            // it untouched.
            if (_oPlayer.m_oMyTeam == m_oGoldenTeam)
            {
                SceneSingleton<CourtManager>.Instance.setNormal(m_oGoldenTeam.m_bLeftOrRightSide);
                SceneSingleton<InGameUI>.Instance.hideGolden(m_oGoldenTeam.m_iTeamIndex);

                m_oGoldenTeam = null;
                m_iStreak = 0;
            }
        }

        public override int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
        {
            // The bonus is the streak minus one, capped at 3: streak 1 adds 0, streak 2 adds 1,
            // and streak 5 adds 3. Players of any other team get their points unchanged.
            if (_oPlayer.m_oMyTeam == m_oGoldenTeam)
                return _iPoints + Mathf.Min(3, m_iStreak - 1);
            else
                return _iPoints;
        }

        public override void deactivate()
        {
            base.deactivate();

            m_iStreak = 0;
            m_oGoldenTeam = null;

            // Both team indices and both court sides are cleared because the holder has already
            // been forgotten above.
            SceneSingleton<InGameUI>.Instance.hideGolden(0);
            SceneSingleton<InGameUI>.Instance.hideGolden(1);

            SceneSingleton<CourtManager>.Instance.setNormal(true);
            SceneSingleton<CourtManager>.Instance.setNormal(false);
        }
    }
}
