using UnityEngine;

/// <summary>
/// One per ImageTarget: follows its page from found to cut, and moves the coloured model onto the
/// page, onto the screen when the page is lost, or away on a reset. While the photo or
/// encyclopedia panel is up (IsARStart false), the UI and the model are left alone.
/// </summary>
public class MainManager : MonoBehaviour
{
    public enum Image_Scene_Type
    {
        AllIN,
        PartIN
    }

    public bool hasStart = false;
    public Image_Scene_Type imageType = Image_Scene_Type.PartIN;
    public bool m_isCut = false;

    private ImageCutManager m_imageCutManager;
    private string m_targetName;
    private Vector2 m_imageTargetSize;
    private GetImageInterface m_getImageInterface;
    private ProcessControlInterface m_processControl;
    private ModelManager m_modelManager;

    #region 设置公共get，set方法
    public void setImageCutManager(ImageCutManager imageCutManager)
    {
        m_imageCutManager = imageCutManager;
    }

    public ImageCutManager getImageCutManager()
    {
        return m_imageCutManager;
    }

    public void setTargetName(string targetName)
    {
        m_targetName = targetName;
    }

    public void setImageTargetSize(Vector2 size)
    {
        m_imageTargetSize = size;
    }

    public Vector2 getImageTargetSize()
    {
        return m_imageTargetSize;
    }

    public void setGetImageInterface(GetImageInterface getImage)
    {
        m_getImageInterface = getImage;
    }

    public GetImageInterface getGetImageInterface()
    {
        return m_getImageInterface;
    }

    /// <summary>
    /// null means the scene's ARUIController.
    /// </summary>
    public void SetProcessControlInterface(ProcessControlInterface processControl)
    {
        if (processControl == null)
        {
            m_processControl = ControllerUtil.GetARUIController();
        }
        else
        {
            m_processControl = processControl;
        }
    }

    public void InitModelManager<T>() where T : ModelManager
    {
        m_modelManager = GetComponent<T>();
        if (m_modelManager == null)
        {
            m_modelManager = gameObject.AddComponent<T>();
        }
    }
    #endregion

    #region 系统方法
    /// <summary>
    /// While the page is found and not yet cut, each frame tells whether it is wholly on screen,
    /// and the first frame it is, the page is cut.
    /// </summary>
    void Update()
    {
        if (!hasStart || m_isCut || !ControllerUtil.IsARStart)
        {
            return;
        }

        imageType = IsAllInScreen() ? Image_Scene_Type.AllIN : Image_Scene_Type.PartIN;
        m_processControl.AllImageIn(imageType == Image_Scene_Type.AllIN);

        if (imageType == Image_Scene_Type.AllIN)
        {
            m_isCut = true;
            m_imageCutManager.GetCameraImage();
        }
    }
    #endregion

    #region 公共方法
    public void StartGame()
    {
        hasStart = true;
        if (!ControllerUtil.IsARStart)
        {
            return;
        }

        if (m_isCut)
        {
            //模型回到图片上
            m_modelManager.ModelInTarget(false);
        }
        else
        {
            m_processControl.StartScanning();
        }
    }

    public void MissingGame()
    {
        hasStart = false;
        if (!ControllerUtil.IsARStart)
        {
            return;
        }

        if (m_isCut)
        {
            //模型留在屏幕上
            m_modelManager.ModelInScreen();
        }
        else
        {
            m_processControl.OutScanning();
        }
    }

    /// <summary>
    /// Called by ImageCutManager once the cut texture is ready: it colours the model, which then
    /// stands on the page and plays its intro.
    /// </summary>
    public void ChangeAllImage()
    {
        Debug.Log("截图完成：" + m_targetName);
        m_modelManager.SetModelTexture(m_imageCutManager.getTargetTexture());
        m_modelManager.ModelInTarget(true);
        m_processControl.EndScanning();
    }

    public void ResetGame()
    {
        m_modelManager.ModelRemove();
        m_isCut = false;
        imageType = Image_Scene_Type.PartIN;
        m_processControl.ResetUI();
    }
    #endregion

    /// <summary>
    /// The page's four corners, in the same target-local units as ImageCutManager (the longer
    /// side spans -0.5 to 0.5), must all project inside the screen, in front of the AR camera.
    /// </summary>
    bool IsAllInScreen()
    {
        float longer = Mathf.Max(m_imageTargetSize.x, m_imageTargetSize.y);
        float halfX = m_imageTargetSize.x / longer / 2;
        float halfZ = m_imageTargetSize.y / longer / 2;
        Camera arCamera = MainControlManager.GetMainControlManager().ARCamera;

        foreach (Vector3 corner in new Vector3[] { new Vector3(-halfX, 0, -halfZ), new Vector3(halfX, 0, -halfZ), new Vector3(-halfX, 0, halfZ), new Vector3(halfX, 0, halfZ) })
        {
            Vector3 pos = arCamera.WorldToScreenPoint(transform.localToWorldMatrix.MultiplyPoint3x4(corner));
            if (pos.z <= 0 || pos.x < 0 || pos.x >= Screen.width || pos.y < 0 || pos.y >= Screen.height)
            {
                return false;
            }
        }
        return true;
    }
}
