// Stand-in for UnityEngine.SceneManagement: the named scene is built by the builder the host registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame every object of the scene is destroyed and the new one is built.</summary>
        public static void LoadScene(string sceneName)
        {
            StandIn.Player.LoadScene(sceneName);
        }
    }
}
