// Stand-in for UnityEngine.SceneManagement: scenes are not written, so loading a scene only makes
// its name the active scene's name.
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
        public static void LoadScene(string _sSceneName) { s_oActive = new Scene { name = _sSceneName }; }
    }
}
