/*
 * Handles Vuforia tracking events for an image target and wires that target into a MainManager.
 * Start registers the handler, reuses or adds a MainManager and an ImageCutManager, and passes the
 * target's name and size, this object as the screen-image source and a ModelManager. Tracking
 * status changes become StartGame or MissingGame calls. getScreenImage renders the AR view once
 * through a temporary camera into an offscreen texture and copies it into the ImageCutManager's
 * m_text.
 */
using UnityEngine;
using Vuforia;

public class ImageEvent : MonoBehaviour, ITrackableEventHandler,GetImageInterface
{
    #region  --设置参数

    protected TrackableBehaviour mTrackableBehaviour;	
	protected MainManager m_main;

	#endregion

	#region 测试参数

	protected bool isTest = false;

	#endregion
	#region 系统方法
	protected virtual void Start ()
	{
	    mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if(mTrackableBehaviour)
		{
			mTrackableBehaviour.RegisterTrackableEventHandler (this);
		}

        // An existing MainManager is reused, or one is added if none is present.
        MainManager main = GetComponent<MainManager>();
        if(main== null)
        {
            m_main = gameObject.AddComponent<MainManager>();
        }
        else
        {
            m_main = main;
        }
        

        if (GetComponent<ImageCutManager>() == null)
        {
            gameObject.AddComponent<ImageCutManager>();
        }

        m_main.setImageCutManager(GetComponent<ImageCutManager>());
        
        m_main.setTargetName(mTrackableBehaviour.TrackableName);
        

        m_main.setImageTargetSize(GetComponent<ImageTargetBehaviour>().GetSize());
		m_main.setGetImageInterface (this);
        m_main.SetProcessControlInterface(null);
        m_main.InitModelManager<ModelManager>();
    }
	#endregion

	#region 公共方法
    public void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus)
	{

        // DETECTED, TRACKED and EXTENDED_TRACKED count as found; every other status counts as
        // lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
		    newStatus == TrackableBehaviour.Status.TRACKED ||
		    newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {

            OnTrackingFound();
        }
        else {
            OnTrackingLost();
        } 
    }


	/// <summary>
	/// Virtual, so subclasses can change the reaction; it logs first and returns early when no
	/// MainManager is set.
	/// </summary>
	public virtual void OnTrackingFound()
    {
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        if (m_main == null)
			return;

        m_main.StartGame ();

      
    }


	public virtual void OnTrackingLost()
    {
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		if (m_main == null)
			return;

        //模型状态初始化
        m_main.MissingGame ();       
    }



    #region GetImageInterface
    public void getScreenImage()
    {
		#region 不遮挡屏幕的截屏操作

		// The temporary camera copies the AR camera's settings, then gets its own depth, culling
		// mask and target texture. It renders once offscreen, so nothing is drawn over the screen.
		GameObject m_go = new GameObject("__cam");

		Camera m_camera =m_go.AddComponent<Camera>();
		m_go.transform.parent =transform.parent;


		m_camera.hideFlags =  HideFlags.HideAndDontSave;
		m_camera.CopyFrom (MainControlManager.GetMainControlManager().ARCamera);
		m_camera.depth = 0;
		m_camera.cullingMask = 31; //只显示这五层
		RenderTexture render=new RenderTexture(Screen.width, Screen.height, 16);
		m_camera.targetTexture = render;
		m_camera.Render ();

		RenderTexture.active =  render;
        // m_text must already be allocated at screen size, which GetCameraImage does just before
        // calling this method.
        m_main.getImageCutManager().m_text.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);              //保存截取图像到targetTexture2D
        m_main.getImageCutManager().m_text.Apply(); //保存


		//恢复主摄像机渲染目标到初始状态
		RenderTexture.active =null;

		// The temporary object, camera and render texture are destroyed at once, so none of them
		// outlive a single capture.
		DestroyImmediate (m_go, true);

		m_go = null;

		DestroyImmediate (m_camera, true);

		m_camera = null;

		DestroyImmediate (render, true);
		render = null;      
      

        
        #endregion
    }
    #endregion

    #endregion
}
