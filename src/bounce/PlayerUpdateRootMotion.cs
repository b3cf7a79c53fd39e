/*
 * Declares an animator state behaviour with no members of its own.
 */
using Rewired;
using UnityEngine;

namespace bounce {
    public class PlayerUpdateRootMotion : StateMachineBehaviour {
    }
}
