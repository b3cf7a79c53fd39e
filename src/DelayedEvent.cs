using UnityEngine;using System.Collections;using System.Collections.Generic;namespace bounce{[System.Serializable]public class DelayedEvent{public float m_fDelay;public TimedEvent m_oEvent;}}
