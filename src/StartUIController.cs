/*
 * Plays the start scene's intro video and manages its panels. The clip set is chosen by screen
 * aspect ratio and rendered into a new RenderTexture that a RawImage displays. When the first clip
 * ends, the second plays and the buttons appear: help at once, the AR button one second later.
 * Panel switching, scene loading and the double-Escape quit work as in StartUI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class StartUIController : MonoBehaviour {
    public GameObject StartUI;
    public GameObject ARButton;

    public GameObject HelpButton;

    public GameObject BookInfoUI;

    public VideoClip[] Ipadvideoclips;
    public VideoClip[] Phonevideoclips;

    VideoClip[] videoclips;
    public VideoPlayer mVideoPlayer;
    public RawImage VideoImage;

    bool  fading;
    public string NextSceneName = "LoadingScene";
    bool isfirst = true;
    // Use this for initialization
    
	void Start () {
        PlayARVideo();
    }

    void ChooseVideo()
    {
        // For example, 1920x1080 gives 1.78, which selects the phone clips, and 2048x1536 gives
        // 1.33, which selects the iPad clips; each set needs at least two clips.
        float width_height = (float)Screen.width / Screen.height;

        if(width_height>=1.6f)
        {
           
            videoclips = Phonevideoclips;
        }
        else
        {
          
            videoclips = Ipadvideoclips;
        }
    }

    void PlayARVideo()
    {
        ChooseVideo();
        mVideoPlayer.loopPointReached += EndReached;
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height,0);
        rt.depth = 16;
        mVideoPlayer.targetTexture = rt;

        mVideoPlayer.clip = videoclips[0];
        VideoImage.texture = rt;
        mVideoPlayer.Play();
    }

    void EndReached(VideoPlayer vPlayer)
    {
        // isfirst limits the switch to the end of the first clip; later loop-point events do
        // nothing.
        if (isfirst)
        {
            isfirst = false;
            Debug.Log("End reached!");
            vPlayer.Stop();
            mVideoPlayer.clip = videoclips[1];
            vPlayer.Play();
            StartCoroutine(ShowButton());


        }
    }

    /// <summary>
    /// The video's render texture is made anew each time the start scene plays, so it goes with the
    /// scene.
    /// </summary>
    void OnDestroy()
    {
        Destroy(mVideoPlayer.targetTexture);
    }





    public void ShowChooseBookUI()
    {
		SceneManager.LoadScene(NextSceneName);
    }

    public void ShowBookInfoUI()
    {
        StartUI.SetActive(false);
        BookInfoUI.SetActive(true);
        // The video image is hidden while book info is shown and restored by ShowStartUI.
        VideoImage.gameObject.SetActive(false);
    }

    public void ShowStartUI()
    {
        StartUI.SetActive(true);
        // Both buttons return to their "Stand" animation state when the start panel comes back.
        ARButton.GetComponent<Animator>().Play("Stand");
        HelpButton.GetComponent<Animator>().Play("Stand");
        BookInfoUI.SetActive(false);
        VideoImage.gameObject.SetActive(true);
    }

    IEnumerator ShowButton()
    {
        BookInfoUI.SetActive(false);
        StartUI.SetActive(true);
        HelpButton.SetActive(true);
        yield return new WaitForSeconds(1);

        ARButton.SetActive(true);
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
