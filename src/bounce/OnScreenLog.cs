/*
 * Scene singleton whose static Add, AddError and setVisible methods have empty bodies.
 */
using UnityEngine;
using RTLTMPro;

namespace bounce
{
    public class OnScreenLog : SceneSingleton<OnScreenLog>
    {
        public static void Add(string msg)
        {
        }

        public static void AddError(string msg)
        {
        }

        public void setVisible(bool _bValue)
        {
        }
    }
}
