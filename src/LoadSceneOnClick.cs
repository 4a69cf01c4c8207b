using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnClick : MonoBehaviour
{
	/// <summary>
	/// back to the menu, scene 0
	/// </summary>
	public static void ReturnMainMenu()
	{
		SceneManager.LoadScene(0);
	}
}
