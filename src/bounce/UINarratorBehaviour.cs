/*
 * Maps UI narration events to audio lists keyed by UINarratorBehaviourType and never looks up
 * None. FirstMessage is handled specially: m_bWelcomeDialogDone lets it through only once between
 * calls to Initialize.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "UINarratorBehaviour", menuName = "ScriptableObjects/NarrationBehaviour/UINarratorBehaviour", order = 1)]
    public class UINarratorBehaviour : NarrationBehaviour<UINarrationEvent>
    {
        public enum UINarratorBehaviourType
        {
            FirstMessage,
            SelectFavouriteTeam,
            Achievements,
            Season,
            AvatarEditor,
            Museum,
            PartyMode,
            PlayOffs,
            Practice,
            QuickMatch,
            Settings,
            Quit,
            ChoseHomeAway,
            WelcomeRookie,
            None
        }
        
        [SerializeField] private DictionaryWrapper<UINarratorBehaviourType> m_oUINarratorBehaviourTypeDictionary = new DictionaryWrapper<UINarratorBehaviourType>();
        [SerializeField] private DictionaryWrapper<int> m_oUITeamSelectorBehaviourDictionary = new DictionaryWrapper<int>();
        /// <summary>
        /// Serialized on the asset. Initialize resets it to false, so each run starts with the
        /// welcome not yet narrated.
        /// </summary>
        [SerializeField] private bool m_bWelcomeDialogDone;

        public override void Initialize()
        {
            // The base setup runs first, and then the welcome flag is cleared.
            base.Initialize();
            m_bWelcomeDialogDone = false;
        }

        [NarrationCheck]
        private bool TryNarratorUIType(UINarrationEvent uiNarrationEvent, out AudioList narrationSound)
        {
            narrationSound = null;
            // The first welcome narration marks the welcome dialog as done
            if (uiNarrationEvent.eType == UINarratorBehaviourType.FirstMessage)
            {
                // The flag is set before the table lookup, so the welcome counts as done even if
                // no list is found for FirstMessage.
                if (!m_bWelcomeDialogDone)
                {
                    m_bWelcomeDialogDone = true;
                }
                else if (m_bWelcomeDialogDone)
                {
                    // The welcome dialog was already narrated, so it is not repeated
                    return false;
                }
            }

            // None never reaches the table. Every other type returns whatever the table lookup
            // returns.
            return uiNarrationEvent.eType != UINarratorBehaviourType.None && m_oUINarratorBehaviourTypeDictionary.TryGetAudioList(uiNarrationEvent.eType, out narrationSound);
        }
    }
}
