using UnityEngine;using System;using System.Collections;using System.Collections.Generic;namespace bounce{[System.Serializable]public class FENVERIXComponentGeneric : FENVERIXComponent<Component>{}}
