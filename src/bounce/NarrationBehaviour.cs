/*
 * Turns one commentator event into at most one narration clip. NarrationDicctionary calls
 * Initialize, which binds the subclass's [NarrationCheck] methods as checks. CommentatorManager
 * then hands each event of the matching type to EvaluateNarrationEvent. That method runs every
 * check, weights the checks that fire by their NarrationPriority and picks one at random. The
 * chosen clip goes to CommentatorManager.NarrateEvaluatedAction, and Dispose empties the bound
 * checks, so Initialize must run again before the behaviour can narrate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public abstract class NarratorBehaviourBase : ScriptableObject, INarrable
    {
        /// <summary>
        /// [field: SerializeField] exposes the auto-property's backing field in the inspector. When
        /// it is false, CommentatorManager drops this behaviour's events during practice.
        /// </summary>
        [field: SerializeField] public bool m_bCanNarrateInPracticeMode { get; set; }

        public abstract void Initialize();
        public abstract void Dispose();
        public abstract void RefreshDataForGame();
        public abstract void RefreshDataOnPeriodEnded();

        public virtual void EvaluateNarrationEvent(ICommentatorEvent oEvent) { }
        public virtual void EvaluateNarrationWhenUnavailable(ICommentatorEvent oEvent) { }

        /// <summary>
        /// The base returns null. NarrationDicctionary uses this value as a Dictionary key, and a
        /// null key makes TryAdd throw ArgumentNullException, so every listed behaviour must
        /// override it, as NarrationBehaviour&lt;T&gt; does.
        /// </summary>
        public virtual Type GetNarrationType()
        {
            return null;
        }
    }

    public abstract class NarrationBehaviour<TEventArgs> : NarratorBehaviourBase, IInitializable, IDisposable where TEventArgs : class, ICommentatorEvent
    {
        /// <summary>
        /// The exact signature each check must have: the typed event in, an AudioList out, and true
        /// when the check applies.
        /// </summary>
        protected delegate bool DelegatesNarrationSound(TEventArgs shootScoredEvent, out AudioList narrationSound);
        // Diccionario para ver el mapping de los delegates y su respectivo audio.
        Dictionary<DelegatesNarrationSound, AudioList> m_aoMapping = new Dictionary<DelegatesNarrationSound, AudioList>();

        /// <summary>
        /// Initialize appends to this list without clearing it, so a second Initialize must be
        /// preceded by Dispose.
        /// </summary>
        protected List<DelegatesNarrationSound> m_oDelegatesToCheck = new List<DelegatesNarrationSound>();
        List<NarrationPriority> oPriorities = new List<NarrationPriority>();

        public override Type GetNarrationType()
        {
            return typeof(TEventArgs);
        }

        public override void Initialize()
        {
            // GetType() is the concrete subclass. With NonPublic, GetMethods returns that class's
            // own private methods but not private methods declared in its base classes, so private
            // checks must live on the concrete class.
            foreach (MethodInfo method in GetType().GetMethods((BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)))
            {
                if (!method.IsDefined(typeof(NarrationCheck)) && method.GetParameters().Length == 2 &&
                    method.GetParameters()[0].ParameterType == typeof(TEventArgs) &&
                    method.GetParameters()[1].ParameterType == typeof(AudioList).MakeByRefType() && method.ReturnType == typeof(bool))
                {
                    Debug.LogError("El método " + method.Name + " tiene los parámetros del delegado bool Delegate(" + typeof(TEventArgs).Name + " , out NarrationSound, bool) Pero no tiene asignado el atributo [NarrationCheck],este método no será añadido a lista m_oDelegatesToCheck para analizar cuando se active el evento " + typeof(TEventArgs).Name);
                }
                else if (method.IsDefined(typeof(NarrationCheck)))
                {
                    try
                    {
                        // Binds the method to this instance. A signature mismatch makes
                        // CreateDelegate throw; the error is logged with the actual parameter
                        // types and rethrown, so it propagates out of
                        // NarrationDicctionary.Initialize.
                        var createdDelegate = Delegate.CreateDelegate(typeof(DelegatesNarrationSound), this, method) as DelegatesNarrationSound;
                        m_oDelegatesToCheck.Add(createdDelegate);

                    }
                    catch (Exception)
                    {
                        Debug.LogError("El metodo " + method.Name + " tiene asignado el atributo [NarrationCheck] pero sus parametros " + string.Join(" , ", method.GetParameters().Select(param => param.ParameterType)) + " no son correctos a los del delegado");
                        throw;
                    }
                }
            }
        }

        public override void EvaluateNarrationEvent(ICommentatorEvent oEvent)
        {
            // The mapping is rebuilt on every call, so a clip found for an earlier event can never
            // be chosen.
            m_aoMapping.Clear();
            // The as cast yields null for an event of another type, and the checks then receive
            // null.
            TEventArgs eventArgs = oEvent as TEventArgs;

            List<DelegatesNarrationSound> validNarrationEvents = new List<DelegatesNarrationSound>();
            List<int> probabilityList = new List<int>();

            int maxProbability = 0;

            for (int i = 0; i < m_oDelegatesToCheck.Count; i++)
            {
                DelegatesNarrationSound narrationEvent = m_oDelegatesToCheck[i];

                // Every check runs even after one succeeds, because the choice is weighted across
                // all checks that fire.
                if (narrationEvent(eventArgs, out var audioList))
                {
                    maxProbability += (int)audioList.NarrationPriority;

                    DebugManager.log(string.Format("Found a {0} priority in {1}, adding {2} of value to the list.", audioList.NarrationPriority.ToString(), GetType().Name, (int)audioList.NarrationPriority), eLogFlags.TALREFEN);

                    // Add the narration event method
                    validNarrationEvents.Add(m_oDelegatesToCheck[i]);
                    // Mapping of the method and the audio clips (To get the audio clips later in the loop)
                    m_aoMapping.Add(narrationEvent, audioList);
                    // Add to the list the probability
                    probabilityList.Add((int)audioList.NarrationPriority);
                }
            }

            // No narration was added 
            if (probabilityList.Count == 0) return;

            // Narration was added so let's randomize from 1 to maxProbability
            int randomNumber = UnityEngine.Random.Range(1, maxProbability + 1);

            // The roll comes from Random.Range(1, max + 1), whose int upper bound is exclusive, so
            // the roll spans 1 to maxProbability.
            DebugManager.log($"Narration event with a probability of {maxProbability} and a random value of {randomNumber} in a list of {string.Join(" , ", validNarrationEvents.Select(oDelagate => oDelagate.Method.Name))}", eLogFlags.TALREFEN);
            int minimum = 0;
            // The loop walks cumulative ranges. Weights 3, 1 and 6 give the ranges 1–3, 4 and
            // 5–10, so a roll of 4 fails the first range (4 > 3) and then matches the second with
            // minimum 3. A weight of 0 gives an empty range and is never picked, and if every
            // weight is 0 no range matches and the not-found log runs.
            for (int i = 0; i < probabilityList.Count; i++)
            {
                if (randomNumber <= probabilityList[i] + minimum && randomNumber > minimum)
                {
                    var oDialogue = m_aoMapping[validNarrationEvents[i]];
                    // Sends the chosen AudioList's clip and returns at once, so one event yields
                    // at most one narration.
                    SendEvaluatedNarrationAction(oDialogue.GetAudioClip());
                    return;
                }
                minimum += probabilityList[i];
            }
            DebugManager.log("<color=#FF0000> not found in a " + GetType().Name + "</color>", eLogFlags.TALREFEN);
        }

        /// <summary>
        /// CommentatorManager calls this instead of EvaluateNarrationEvent while the previous
        /// narration's gap has not elapsed. The default ignores the event.
        /// </summary>
        public override void EvaluateNarrationWhenUnavailable(ICommentatorEvent oEvent)
        {
        }

        protected virtual void TryGenericNarration()
        {
        }

        public override void RefreshDataForGame()
        {
        }

        public override void RefreshDataOnPeriodEnded()
        {
        }

        /// <summary>
        /// NarrateEvaluatedAction stops the previous clip and returns early if this sound has no
        /// clip. Otherwise it records the time and duration, so later events wait for the clip
        /// length plus the configured gap.
        /// </summary>
        private void SendEvaluatedNarrationAction(NarrationSound narrationSound)
        {
            CommentatorManager.Instance.NarrateEvaluatedAction(narrationSound);
        }

        /// <summary>
        /// With the checks cleared, the behaviour can narrate nothing until Initialize runs again.
        /// </summary>
        public override void Dispose()
        {
            m_oDelegatesToCheck.Clear();
            oPriorities.Clear();
            m_aoMapping.Clear();
        }
    }
}
