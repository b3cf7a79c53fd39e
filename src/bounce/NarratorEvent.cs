/*
 * A timed event whose play step does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class NarratorEvent : TimedEvent
    {
        public override void play() { }
    } //NarratorEvent
}
