// Stand-in for UnityEngine.SceneManagement: loading a scene by name asks the scene builder that
// the start registered (Engine.SceneBuilder); the load happens at the start of the next frame.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public partial struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null && Engine._scenes.Contains(name); } }
	}

	public static partial class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene { name = Engine._scenes.Count > 0 ? Engine._scenes[0] : "" };
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive); }
	}
}
