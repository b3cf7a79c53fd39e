// Stand-in for UnityEngine.SceneManagement: one scene whose name the host sets; scenes are not
// loaded from files.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene s_oActive = new Scene { name = "main" };
        public static Scene GetActiveScene() { return s_oActive; }
    }
}
