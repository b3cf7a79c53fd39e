/*
 * Defines a Unity component whose Start and Update methods have empty bodies.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace bounce
{
    public class TeamSelectUI_HumanTeams : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
