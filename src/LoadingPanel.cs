using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes by name.
/// </summary>
public static class LoadingPanel
{
	public static void NextScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}
}
