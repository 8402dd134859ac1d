/*
 * Loads the scene named StartUIScene whenever ChangeStartScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour {

	public void ChangeStartScene()
	{
		SceneManager.LoadScene ("StartUIScene");
	}

}
