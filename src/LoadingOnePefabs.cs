/*
 * Builds the AR scene in stages behind a progress bar. LoadUI instantiates the ARCamera prefab,
 * gives its camera a screen-sized render texture that is also stored in
 * ControllerUtil.renderTexture, then instantiates the Canvas and wires the ARUIController,
 * ShareSDK and the RawImage that shows that texture. ConfigTrackable destroys the trackable
 * behaviours already registered, and LoadPrefabs then instantiates the target prefab for
 * mTargetType, reassociates trackables and sets toProgress to 100. Update moves the displayed
 * value up one per frame toward toProgress, and the loading UI hides at 100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Vuforia;
using cn.sharesdk.unity3d;

public class LoadingOnePefabs : MonoBehaviour {

    public GameObject LoadingUI;

    public Text _progress;
    public Slider slider;
  

    #region 摄像头参数
    public TargetType mTargetType = TargetType.CarWorld;
    /// <summary>
    /// Starts above toProgress, so Update advances nothing until LoadPrefabs raises the target to
    /// 100. The direct 50 and 70 calls don't change this field, so the display jumps from 70 to 81
    /// and reaches 100 twenty frames later.
    /// </summary>
    int displayProgress = 80;
    int toProgress = 30;
    #endregion
	// Use this for initialization
	void Start () {
        StartCoroutine(LoadUI());
    }


    IEnumerator LoadUI()
    {
        yield return new WaitForEndOfFrame();
        GameObject m_ARCamera = (GameObject)Instantiate(Resources.Load("ARCamera"));
        m_ARCamera.name = "ARCamera";
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height,0);
        rt.depth = 16;
        m_ARCamera.GetComponentInChildren<Camera>().targetTexture = rt;
        // Other scripts read this render texture: ARUIController reads the rear-camera photo from
        // it.
        ControllerUtil.renderTexture = rt;
        SetLoadingPercentage(50);

        yield return new WaitForEndOfFrame();
        GameObject canvas = (GameObject)Instantiate(Resources.Load("Canvas"));
        canvas.name="Canvas";
        SetLoadingPercentage(70);
        ControllerUtil.mARUIController = canvas.GetComponentInChildren<ARUIController>();
        ControllerUtil.mARUIController.ssdk=gameObject.GetComponent<ShareSDK>();
        ControllerUtil.ARCameraImage = canvas.transform.Find("Image").GetComponent<RawImage>();
        ControllerUtil.ARCameraImage.texture = rt;
        ConfigTrackable();
    }

    // Update is called once per frame
    void Update () {

         if (displayProgress < toProgress)
         {
             displayProgress++;
             SetLoadingPercentage(displayProgress);
         }	
    }

    /// <summary>
    /// The parameter shadows the field of the same name; the loading UI hides only on exactly 100.
    /// </summary>
    private void SetLoadingPercentage(int displayProgress)
    {

        _progress.text = displayProgress + "%";
        slider.value = displayProgress / 100f;

        if (displayProgress == 100)
        {
            LoadingUI.SetActive(false);
        }
    }


    IEnumerator LoadPrefabs()
	{
        yield return new WaitForEndOfFrame();
		// A type not listed below instantiates no target, but the trackables are still
		// reassociated and progress still reaches 100.
		switch(mTargetType)
		{
			case TargetType.CarWorld:
				Instantiate(Resources.Load("ImageTarget/carWorld"));
				
				break;
			case TargetType.ChangeableWeather:
				Instantiate(Resources.Load("ImageTarget/ChangeableWeather"));
				
				break;
			case TargetType.ExploringTheMoon:
				Instantiate(Resources.Load("ImageTarget/ExploringTheMoon"));
				
				break;
			case TargetType.MysteryRobot:
				Instantiate(Resources.Load("ImageTarget/MysteryRobot"));
			
				break;
			case TargetType.SpaceTravel:
				Instantiate(Resources.Load("ImageTarget/SpaceTravel"));
				
				break;
			case TargetType.Volcano:
				Instantiate(Resources.Load("ImageTarget/Volcano"));			
				break;
		}
		
		
		// Reassociating lets Vuforia link the newly instantiated target behaviours to their
		// trackables.
		TrackerManager.Instance.GetStateManager().ReassociateTrackables();
		toProgress = 100;
	}
	
	public void ConfigTrackable()
	{		 
		IEnumerable<TrackableBehaviour> trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
		foreach(var trackableBehaviour in trackableBehaviours)
		{
			// Removes every trackable behaviour currently registered before LoadPrefabs adds the
			// chosen target.
			TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(trackableBehaviour.Trackable,true);
		}
		StartCoroutine(LoadPrefabs());
	}
}
