// Stand-in for Rewired's UI input module (Rewired.Integration.UnityUI): a component the scene holds; the stand-in's UI takes no device input through it.
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
    }
}
