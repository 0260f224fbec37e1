// Stand-in for UnityEngine.SceneManagement: loading a scene records its name and tells the host (EngineHost.sceneLoaded).
namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
	}
}
