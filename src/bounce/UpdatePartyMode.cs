/*
 * State behavior for the party mode roulette before a match. In party mode, activate draws the
 * modifier, shows the selection canvas and marks the banned tiles. update then focuses random
 * tiles every third frame for the state's first 1.5 seconds, shows the drawn tile for up to 3
 * seconds or until any player submits, and enables the modifier before moving to the tutorial
 * state. Outside party mode it starts the playing period straight away.
 */
using UnityEngine;

namespace bounce
{
    public class UpdatePartyMode : Behavior
    {
        [SerializeField] private State m_oTutorial;

        /// <summary>
        /// Set once the roulette ends, which switches update from the roulette to the display
        /// countdown.
        /// </summary>
        private bool m_bSelected = false;
        private bool m_bGambleSoundPlayed = false;
        private float m_fTimeShown = 0;
        private AudioSource m_oAudioSource;

        public override void activate()
        {
            base.activate();

            m_bSelected = false;
            m_bGambleSoundPlayed = false;

            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                StateMachineSingleton<GameplayManager>.Instance.setAvoidChangePlayer(true);

                // The modifier is drawn here, before the roulette plays, so the random tiles shown
                // during it do not affect the result.
                SceneSingleton<PartyManager>.Instance.calculatePartyModifier();
                SceneSingleton<PartyManager>.Instance.setVisible(true);

                SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Back | MenuNavigation.Button.Change);

                for (int i = 0; i < SceneSingleton<PartyManager>.Instance.getCount(); i++)
                    SceneSingleton<PartyManager>.Instance.setPartyModeBanned(i, SaveManager.saveData.m_aePartyModifiersBanned.Contains(SceneSingleton<PartyManager>.Instance.getPartyElement(i)));
            }
        }

        public override void update()
        {
            base.update();

            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                if (m_bSelected)
                {
                    m_fTimeShown -= Time.deltaTime;

                    // Pressing submit skips the rest of the 3-second display.
                    if (m_fTimeShown <= 0 || SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UISubmit"))
                    {
                        SceneSingleton<PartyManager>.Instance.setCurrentModifierEnabled(true);
                        // The drawn modifier is enabled before the change to the tutorial state.
                        m_oTutorial.changeToMe(false);
                    }
                }
                else
                    updateGamble();
            }
            else
                StateMachineSingleton<GameplayManager>.Instance.startPlayingPeriod();
        }

        private void updateGamble()
        {
            if (!m_bGambleSoundPlayed)
            {
                m_bGambleSoundPlayed = true;
                // The sound plays once per activation, and its handle is kept so that the
                // selection step can stop it.
                m_oAudioSource = SceneSingleton<AudioManager>.Instance.playSoundUnitByName("PartyModeRandomizer");
            }

            // This uses the state's timer, so the roulette runs for 1.5 seconds from entering this
            // state.
            if (this.m_oState.m_fTimer > 1.5f)
            {
                m_fTimeShown = 3f;
                m_bSelected = true;
                SceneSingleton<PartyManager>.Instance.showSelected();
                SceneSingleton<AudioManager>.Instance.stop(ref m_oAudioSource);
                SceneSingleton<AudioManager>.Instance.playSoundUnitByName("PartyModeSelected");
            }
            else if (Time.frameCount % 3 == 0)
                SceneSingleton<PartyManager>.Instance.showRandom();
        }

        public override void deactivate()
        {
            base.deactivate();

            // The canvas is hidden whenever this state is left, whichever path led out.
            SceneSingleton<PartyManager>.Instance.setVisible(false);
        }

    }
}
