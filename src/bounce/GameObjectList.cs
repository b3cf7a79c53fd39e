using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A list of objects that can itself be an element of a serialized list.
    /// </summary>
    [Serializable]
    public class GameObjectList
    {
        public List<GameObject> m_aoObjects = new List<GameObject>();

        public GameObject this[int _iIndex] => m_aoObjects[_iIndex];
    }
}
