// Stand-in for UnityEngine.Event (an input event of the immediate-mode GUI): the code only keeps
// an empty list of them.
namespace UnityEngine
{
    public class Event
    {
    }
}
