/*
 * Forwards the state's activate, per-frame update and deactivate to the scene's AvatarEditor, each
 * after the base Behavior call, so the editor's lifecycle follows this state.
 */
using UnityEngine;

namespace bounce
{
    public class AvatarEditorBehavior : Behavior
    {
        public override void activate()
        {
            base.activate();

            SceneSingleton<AvatarEditor>.Instance.activate();
        }

        public override void update()
        {
            base.update();

            SceneSingleton<AvatarEditor>.Instance.updateAvatarEditor();
        }

        public override void deactivate()
        {
            base.deactivate();

            SceneSingleton<AvatarEditor>.Instance.deactivate();
        }
    }
}
