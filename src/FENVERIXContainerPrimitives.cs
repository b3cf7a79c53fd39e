using UnityEngine;using System.Collections;using System.Collections.Generic;namespace bounce{[System.Serializable]public class FENVERIXPrimitiveContainer<T> : MonoBehaviour{public T m_oValue;}}
