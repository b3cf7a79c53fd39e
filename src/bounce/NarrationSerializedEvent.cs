/*
 * Turns string keys into typed narration events and fires them through SignalBus. Each method
 * parses its key against one enum and fires nothing when parsing fails. The rookie and pro methods
 * both build a PracticeEvent, each from a different enum nested in PracticeRookieBehaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    [CreateAssetMenu(
        fileName = "NarrationSerializedEvent",
        menuName = "ScriptableObjects/NarrationBehaviour/NarrationSerializedEvent",
        order = 1)]
    public class NarrationSerializedEvent : ScriptableObject
    {
        public void PlayUISound(string sSoundKey)
        {
            // Enum.TryParse is case-sensitive here, so the key must match a member name exactly; a
            // numeric string also parses.
            if (Enum.TryParse(sSoundKey, out UINarratorBehaviour.UINarratorBehaviourType oUIType))
            {
                SignalBus.AbstractFire(new UINarrationEvent(oUIType), true);
            }
        }

        public void PlayRookiePracticeSound(string sSoundKey)
        {
            if (Enum.TryParse(sSoundKey, out PracticeRookieBehaviour.eRookiePractice oPracticeEvent))
            {
                SignalBus.AbstractFire(new PracticeEvent(oPracticeEvent), true);
            }
        }

        public void PlayProPracticeSound(string sSoundKey)
        {
            if (Enum.TryParse(sSoundKey, out PracticeRookieBehaviour.eProPractice oPracticeEvent))
            {
                SignalBus.AbstractFire(new PracticeEvent(oPracticeEvent), true);
            }
        }
    }
}
