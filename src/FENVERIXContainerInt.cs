using UnityEngine;using System.Collections;using System.Collections.Generic;namespace bounce{[System.Serializable]public class IntContainer : FENVERIXPrimitiveContainer<int>{}}
