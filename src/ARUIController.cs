/*
 * Runs the AR scene's canvas, where four panels (help, AR controls, photo and encyclopedia) take
 * turns on screen. Each Show method activates its own panel, hides the other three, records
 * CurrentUI and sets ControllerUtil.IsARStart: true for help and AR, false for photo and
 * encyclopedia. A capture fills the shared texture field and shows it in the photo panel, and
 * PhotoSave and SharePhoto then encode that same texture, so a capture must come first. The
 * encyclopedia pages come from ControllerUtil.currentModel and are stepped through with
 * BaikePointIndex. The scanning callbacks swap the tip sprite, and pressing Escape twice within
 * one toast quits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using UnityEngine.SceneManagement;

public class ARUIController : MonoBehaviour ,ProcessControlInterface{

	public GameObject HelpUI;
	public GameObject HelpImage;
	public GameObject ARUI;
	public GameObject BaiKeUI;
	public Button HideBackGroundBtn;

	public AudioSource CurrentAudioSource;

    /// <summary>
    /// Start soon replaces this value with HelpUI, because it calls ShowOrCloseHelpUI(true).
    /// </summary>
    private UIType CurrentUI = UIType.ARUI;

	public GameObject PhotoUI;
	public Image photoing;
    Camera cam;
    Texture2D texture;//在Unity里新建的Texture2D
    int shareIndex = 0;

    public ShareSDK ssdk;

	public  Image tipsImage;
	public Sprite[] tipsSprites;

	public Image BaikeBGImage;
	public Image[] BaikePoints;
	public Sprite[] BaikePointsSprite;
	/// <summary>
	/// Filled by LoadBaiKeImage and indexed by BaikePointIndex, so it needs at least three entries
	/// because the index reaches 2; the same holds for BaikeIntroduceClips.
	/// </summary>
	private Sprite[] BaikeImage;

	private AudioClip[] BaikeIntroduceClips;

	/// <summary>
	/// Page number within the encyclopedia, kept between 0 and 2 by the arrow handlers and reset to
	/// 0 each time LoadBaiKeImage runs.
	/// </summary>
	private int BaikePointIndex;
	public GameObject leftBtn;
	public GameObject rightBtn;

	public TooleSDKInit toolesdk;

	string sharePath = string.Empty;
	/// <summary>
	/// The order matters: the help panel is shown first, which hides the other panels and sets
	/// CurrentUI to HelpUI. ShowOrARControllerUI(false) then only deactivates ARUI, because a false
	/// flag skips its branch.
	/// </summary>
	void Start () {
		CurrentAudioSource = Camera.main.GetComponent<AudioSource>();
		tipsImage.sprite = tipsSprites[0];
		ShowOrCloseHelpImage(false);
		ShowOrCloseHelpUI(true);

		ShowOrARControllerUI(false);
		ControllerUtil.IsARStart = true;

		sharePath = "/sdcard/SharePhoto.png";

	}

    public UIType getCurrentUIType()
    {
        return CurrentUI;
    }
    /// <summary>
    /// True from the first Escape press until the toast reports ToastEnd; a second press inside
    /// that window quits.
    /// </summary>
    bool fading;
    void Update ()
	{
		if(Input.GetKeyDown (KeyCode.Escape)) 
            {
                if (!fading)
                {
                    Toast.Show("再按一次返回键退出", 1, ToastState);
                    fading = true;
                }
                else
                {
                    Application.Quit();
                }
			}
	}

    void ToastState(ToastEvent e)
    {
        // Only ToastEnd clears the flag, so any other toast event keeps the quit window open.
        if (e==ToastEvent.ToastEnd)
        {
            fading = false;
        }
       
    }
    public void ShowOrCloseHelpImage(bool flag)
	{
		HelpImage.SetActive(flag);
	}

	/// <summary>
	/// With false, each of these Show methods only hides its own panel, leaving the others and
	/// CurrentUI unchanged.
	/// </summary>
	public void ShowOrCloseHelpUI(bool flag)
	{
		HelpUI.SetActive(flag);
		if(flag)
		{
			ARUI.SetActive(false);
			PhotoUI.SetActive(false);
			BaiKeUI.SetActive(false);
            CurrentUI = UIType.HelpUI;
            ControllerUtil.IsARStart = true;
        }
	}

	public void ShowOrARControllerUI(bool flag)
	{
		ARUI.SetActive(flag);
		if(flag)
		{
			HelpUI.SetActive(false);
			PhotoUI.SetActive(false);
			BaiKeUI.SetActive(false);
            CurrentUI = UIType.ARUI;
            ControllerUtil.IsARStart = true;
        }
	}
	
	public void ShowOrARPhotoUI(bool flag)
	{
		PhotoUI.SetActive(flag);
		if(flag)
		{
			ARUI.SetActive(false);
			HelpUI.SetActive(false);
			BaiKeUI.SetActive(false);
            CurrentUI = UIType.PhotoUI;
            ControllerUtil.IsARStart = false;
		}
	}

	public void ShowOrCloseBaiKeUI(bool flag)
	{
		BaiKeUI.SetActive(flag);
		if(flag)
		{
			ARUI.SetActive(false);
			HelpUI.SetActive(false);
			PhotoUI.SetActive(false);
            CurrentUI = UIType.BaiKeUI;
            ControllerUtil.IsARStart = false;
        }
		
	}

	public void BackStartUI()
	{
		SceneManager.LoadScene(ControllerUtil.GetStartUISceneName());
	}

    public void Photo()
    {
        PhotographBtnCB();
    }

	/// <summary>
	/// After a reset the view is always the rear camera: if the front camera is active it is
	/// switched and the mirroring is undone with scale (1,1,1).
	/// </summary>
	public void Refresh()
	{
		MainControlManager.GetMainControlManager().reSetAll();

		if(TooleSDKInit.isCamera_Front())
		{
			TooleSDKInit.ChangeCamera();
			MirrorFlipCamera(false);
		}
		ControllerUtil.GetARUIController().CurrentAudioSource.Stop();
	}

	/// <summary>
	/// A negative x scale flips the camera image horizontally about its pivot; true is passed while
	/// the front camera is active.
	/// </summary>
	private void MirrorFlipCamera(bool flag)
	{
        RectTransform trans =ControllerUtil.ARCameraImage.rectTransform;

		if(flag)
		{
            trans.localScale= new Vector3(-1.0f, 1.0f, 1.0f);
        }
		else
		{
            trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
	}
    /// <summary>
    /// The camera is toggled first and its new state is read afterwards, so the mirroring follows
    /// the camera that is now active.
    /// </summary>
    public void ChangeCamera()
	{
		TooleSDKInit.ChangeCamera();
		MirrorFlipCamera(TooleSDKInit.isCamera_Front());
		
	}

	public void OpenDownloadUrl()
	{
		Debug.Log("打开下载页面！");
		Application.OpenURL("http://ar.books.example/wiw2/image/index.html");
	}

    public void PlayAnimation()
	{
        // Both model actions forward to ControllerUtil.currentModel and do nothing when no model
        // is set.
        UIButtonClickInterface  currentModel= ControllerUtil.currentModel;

        if (currentModel != null)
        {
            currentModel.PlayAnimation();
        }
	}

    public void HideBackGround()
    {
        UIButtonClickInterface currentModel = ControllerUtil.currentModel;

        if (currentModel != null)
        {
            currentModel.HideBackGround();
        }
    }

    public  void SetHideBackGroundClickEnable(bool flag)
    {
        HideBackGroundBtn.interactable = flag;
    }
   
    public void ShowBaiKeUI()
	{
		StartCoroutine(LoadBaiKeImage());
	}

	/// <summary>
	/// Does nothing when there is no current model. Otherwise it loads the images and then the
	/// clips, draws page 0 through ChangeBaiKeImage before the panel is activated, and finally
	/// stops the model's animation.
	/// </summary>
	IEnumerator LoadBaiKeImage()
	{
        UIButtonClickInterface currentModel = ControllerUtil.currentModel;
        if (currentModel != null)
        {
			BaikePointIndex = 0;
            yield return currentModel.getBaikeImage();
            BaikeImage = currentModel.getBaikeImage();

			yield return currentModel.getBaikeIntroduceClips();
            BaikeIntroduceClips = currentModel.getBaikeIntroduceClips();

            ChangeBaiKeImage();

            ShowOrCloseBaiKeUI(true);
            currentModel.StopPlayAnimation();
        }
	}

	public void CloseBaiKeUI()
	{
		ShowOrARControllerUI(true);
		// The audio is paused here rather than stopped; Refresh is the method that stops it.
		ControllerUtil.GetARUIController().CurrentAudioSource.Pause();
	}

	public void BaiKeChangeLeftClick()
	{
		// The left arrow stops at page 0.
		if(BaikePointIndex>0)
		{
			BaikePointIndex--;
			ChangeBaiKeImage();
		}
	}

	public void BaiKeChangeRightClick()
	{
		// The right arrow advances up to page 2, where ChangeBaiKeImage also hides the right
		// button.
		if(BaikePointIndex<2)
		{
			BaikePointIndex++;
			ChangeBaiKeImage();
		}
		else
		{
			BaikePointIndex=0;
		}
	}

	/// <summary>
	/// Plays the page's clip, sets the background and redraws the dots and arrows. For example, at
	/// index 1 the second dot gets BaikePointsSprite[1], the others get BaikePointsSprite[0], and
	/// both arrows are shown.
	/// </summary>
	void ChangeBaiKeImage()
	{
		CurrentAudioSource.clip=BaikeIntroduceClips[BaikePointIndex];
		CurrentAudioSource.Play();
		BaikeBGImage.sprite = BaikeImage[BaikePointIndex];
		int i=0;
		// i counts dot positions so that the dot at BaikePointIndex is the one highlighted.
		foreach (Image  point in BaikePoints)
		{
			if(i!=BaikePointIndex)
			{
				point.sprite = BaikePointsSprite[0];
			}
			else
			{
				point.sprite = BaikePointsSprite[1];
			}
			i++;
		}

		if(BaikePointIndex==0)
		{
			leftBtn.SetActive(false);
			rightBtn.SetActive(true);
		}
		else if(BaikePointIndex==2)
		{
			leftBtn.SetActive(true);
			rightBtn.SetActive(false);
		}
		else
		{
			leftBtn.SetActive(true);
			rightBtn.SetActive(true);
		}

	}

	public void BackToHome()
	{
		SceneManager.LoadScene("StartUIScene");
	}

    void PhotographBtnCB()
    {
        // The previous capture's texture and sprite are destroyed before a new one is made, so
        // repeated photos don't leave old textures behind.
        if (texture != null)
        {
            Destroy(texture);
            Destroy(photoing.sprite);
            texture = null;
            photoing.sprite = null;
        }
        // For the front camera, the AR UI is hidden and the screen is read at end of frame, so the
        // photo captures the rendered screen without those controls. The rear camera path reads
        // the AR render texture directly, then hands reads back to the screen.
        if (TooleSDKInit.isCamera_Front())
        {
            ShowOrARControllerUI(false);

            // Allocated now but filled only after the end of the frame, in FrontCameraPhoto.
            texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            //等待渲染线程结束
            StartCoroutine(FrontCameraPhoto());
        }
        else
        {


            // ReadPixels reads from the active render texture, here the screen-sized AR camera
            // target that LoadingOnePefabs stores in ControllerUtil.renderTexture.
            RenderTexture.active = ControllerUtil.renderTexture;
            //实例化texture
            texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

            //将图片信息读取到Texture2D中
            texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
            RenderTexture.active = null;

            //保存Texture2D图片
            texture.Apply();

            //在界面上显示出来
            photoing.sprite = Sprite.Create(texture, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0.5f, 0.5f));

            ShowOrARPhotoUI(true);
        }
    }

    IEnumerator FrontCameraPhoto()
    {
        // Waiting for the end of the frame lets that frame finish rendering with the AR panel
        // hidden before the screen buffer is read.
        yield return new WaitForEndOfFrame();
        //将图片信息读取到Texture2D中
        texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        //保存Texture2D图片
        texture.Apply();

        //在界面上显示出来
        photoing.sprite = Sprite.Create(texture, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0.5f, 0.5f));
        ShowOrARPhotoUI(true);
    }

    /// <summary>
    /// The file name comes from DateTime.Now.ToFileTime under persistentDataPath, and the path is
    /// then handed to SavePhotSDKInterface.SavePhoto. The texture must already hold a capture.
    /// </summary>
    public void PhotoSave()
    {

        byte[] bytes = texture.EncodeToPNG();
        string fileName = Application.persistentDataPath + "/" + System.DateTime.Now.ToFileTime().ToString() + ".png";
        System.IO.File.WriteAllBytes(fileName, bytes);
        SavePhotSDKInterface.SavePhoto(fileName, "wiw");

        Toast.Show("图片已保存到相册");
        PhotoClose();
    }

    public void PhotoClose()
    {
        ShowOrARControllerUI(true);
    }

    /// <summary>
    /// shareIndex makes each share file unique within a session, for example SharePhoto0.png, then
    /// SharePhoto1.png. sharePath also holds this path so the result handler can delete it.
    /// </summary>
    public void SharePhoto()
    {
		Debug.Log("分享图片！---保存图片");
        byte[] bytes = texture.EncodeToPNG();
        sharePath = "/sdcard/SharePhoto" + shareIndex + ".png";
        shareIndex++;

        System.IO.File.WriteAllBytes(sharePath, bytes);
		StartCoroutine(ShowShareSDK(sharePath));
    }
    
	IEnumerator  ShowShareSDK(string path)
	{
		// Waits half a second after the file write, then builds image-type share content pointing
		// at that file.
		yield return new WaitForSeconds(0.5f);
		Debug.Log("分享图片！---打开分享界面");
		ShareContent content = new ShareContent();
        content.SetImagePath(path);
        content.SetSite("What is What");
        content.SetSiteUrl("http://ar.books.example/wiw2/image/index.html");
        content.SetShareType( (int)ContentType.Image);
        // The handler is set before the platform list opens, so that the result callback reaches
        // ShareResultHandler.
        ssdk.shareHandler = ShareResultHandler;
        ssdk.ShowPlatformList(null, content, 100, 100);
    }
    void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		// Runs for every response state and deletes whatever file sharePath names, which is the
		// latest one SharePhoto wrote.
		System.IO.File.Delete(sharePath);
	}

    /// <summary>
    /// Repeats the panel setup from Start, but leaves IsARStart to ShowOrCloseHelpUI.
    /// </summary>
    public void ResetUI()
    {
        tipsImage.sprite = tipsSprites[0];
        ShowOrCloseHelpImage(false);
        ShowOrCloseHelpUI(true);
        ShowOrARControllerUI(false);
        Debug.Log("界面重置");
    }

    public void StartScanning()
    {
    }

    /// <summary>
    /// tipsSprites needs at least three entries: 0 is the default tip, 1 means the target is fully
    /// in view, and 2 is used by OutScanning.
    /// </summary>
    public void AllImageIn(bool isAllIn)
    {
        
        if(isAllIn)
        {
            Debug.Log("识别成功请等待。。。");
            tipsImage.sprite = tipsSprites[1];         
        }
        else
        {
            tipsImage.sprite = tipsSprites[0];
        }
        
    }

    public void EndScanning()
    {
        // Ending a scan returns to the AR controls and resets the tip to index 0.
        ShowOrARControllerUI(true);
        Debug.Log("显示ARControllerUI");
        tipsImage.sprite = tipsSprites[0];
    }

    public void OutScanning()
    {
        Debug.Log("请选择对应的图书");
        tipsImage.sprite = tipsSprites[2];
    }
}
