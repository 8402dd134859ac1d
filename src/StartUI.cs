/*
 * Runs a start screen that swaps between the start panel and the book info panel, and loads
 * NextSceneName when a book is chosen. The first Escape press shows a toast and sets fading; a
 * second press before the toast ends quits the app.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;



public class StartUI : MonoBehaviour {

    public GameObject mStartUI;
    public GameObject BookInfoUI;

    /// <summary>
    /// Set by the first Escape press and cleared when the toast reports ToastEnd.
    /// </summary>
    bool fading;
    public string NextSceneName = "LoadingScene";
    // Use this for initialization
    
	void Start () {

	}


    public void ShowChooseBookUI()
    {
		SceneManager.LoadScene(NextSceneName);
    }

    public void ShowBookInfoUI()
    {
        mStartUI.SetActive(false);
        BookInfoUI.SetActive(true);
        
    }

    public void ShowStartUI()
    {
        mStartUI.SetActive(true);
        BookInfoUI.SetActive(false);
    }

    IEnumerator ShowButton()
    {
        BookInfoUI.SetActive(false);
        mStartUI.SetActive(true);
        yield return new WaitForSeconds(1);

        
    }
    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!fading)
            {
                Toast.Show("再按一次返回键退出", 1, ToastState);
                fading = true;
            }
            else
            {
                Debug.Log("退出");
                Application.Quit();
            }
        }
    }

    void ToastState(ToastEvent e)
    {
        Debug.Log("Toas---" + e);
        if (e == ToastEvent.ToastEnd)
        {
            fading = false;
        }
       
    }
}
