/*
 * Cuts the tracked image's region out of a full-screen capture into a square texture.
 * GetCameraImage acts only while MainManager has started and is in AllIN mode; otherwise it clears
 * m_isCut. It allocates m_text at screen size and asks the GetImageInterface to fill it.
 * GetTargetImage then samples a grid over the target's local rectangle, projects each point
 * through the AR eye camera into m_text, writes the colours into m_Targettext and calls
 * MainManager.ChangeAllImage. Start has to run first, because it finds the eye camera.
 */
using UnityEngine;

public class ImageCutManager : MonoBehaviour
{
    #region   --设置Public参数

    [HideInInspector]
    public Texture2D m_text;//全屏的texture
    #endregion

    #region 设置Private参数 

    private Texture2D m_Targettext;//截取后的texture
    /// <summary>
    /// The child camera of the object named "ARCamera"; getPointColor cannot work until Start has
    /// set it.
    /// </summary>
    private Camera m_eyeCamera;


    #endregion

    #region 设置公共get，set方法
    public Texture2D getTargetTexture()
    {
        return m_Targettext;
    }
    #endregion

    #region 系统方法
    // Use this for initialization
    void Start()
    {
        GameObject m_ARCamera = GameObject.Find("ARCamera");
        m_eyeCamera = m_ARCamera.GetComponentInChildren<Camera>();
       
    }
    #endregion

    #region 公共方法

    public void GetCameraImage()
    {
        MainManager m_main = GetComponent<MainManager>();
        if (m_main.hasStart && m_main.imageType == MainManager.Image_Scene_Type.AllIN)
        {                 
            if (m_text)
            {
                // The previous capture is destroyed before a new one is allocated, so only one
                // screen-sized texture is held at a time.
                DestroyImmediate(m_text, true);
            }
            // Must exist before getScreenImage runs, because that call reads pixels into m_text.
            m_text= new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            m_main.getGetImageInterface().getScreenImage();

            GetTargetImage();
        }
        else
        {
            m_main.m_isCut = false;
        }
    }

    /// <summary>
    /// Static, so every instance shares it; the output side is 512/scale, which is 256 pixels when
    /// scale is 2.
    /// </summary>
    public static int scale = 2;

    void GetTargetImage()
    {
        if (m_Targettext)
        {
            DestroyImmediate(m_Targettext, true);
        }

        m_Targettext =new  Texture2D(512 / scale, 512 / scale, TextureFormat.RGB24, true);
        Vector2 m_targetSize= GetComponent<MainManager>().getImageTargetSize();
      
        Vector3 loc1, loc2;
        // The longer side of the target becomes one local unit. For example, size (0.2, 0.1) gives
        // loc1 (-0.5,0,-0.25) and loc2 (0.5,0,0.25); a 1 by 0.5 area then fills a square output,
        // so its proportions change.
        if (m_targetSize.x > m_targetSize.y)
        {
            loc1 = new Vector3(-0.5f, 0, -m_targetSize.y / 2 / m_targetSize.x);   //左下角
            loc2 = new Vector3(0.5f, 0, m_targetSize.y / 2 / m_targetSize.x);     //右上角
        }
        else
        {
            loc1 = new Vector3(-m_targetSize.x / 2 / m_targetSize.y, 0, -0.5f);   //左下角
            loc2 = new Vector3(m_targetSize.x / 2 / m_targetSize.y, 0, 0.5f);     //右上角
        }

        m_Targettext.SetPixels(getPointsColor(loc1, loc2, 512/scale, 512/scale));
        m_Targettext.Apply();

        GetComponent<MainManager>().ChangeAllImage();

    }

    public Color getPointColor(Vector3 m_point)
    {
        // Screen coordinates are truncated to whole pixels before the lookup in the screen
        // capture.
        Vector3 pos = m_eyeCamera.WorldToScreenPoint(m_point);

        return m_text.GetPixel((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Samples a grid of width times height points between two local corners. The rows are filled
    /// from the bottom up, matching the row order SetPixels expects.
    /// </summary>
    public Color[] getPointsColor(Vector3 m_point,Vector3 m_point1,int width,int height)
    {
        //先申请一段内存，保存指定长度图片的像素的像素
        Color[] colors = new Color[width * height];
        int index = 0;

        float m_width = m_point1.x-m_point.x;
        float m_height = m_point1.z-m_point.z;

        // With width 1.0 and 256 samples the step is about 0.0039, and j stops at width-1, so the
        // last sample falls one step short of m_point1.
        float stepx = m_width / width;
        float stepy= m_height / height;

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                Vector3 m_posz = new Vector3(j * stepx, 0, i * stepy);
                Vector3 m_pos = m_point + m_posz;

                // The corners are in the target's local space, so its local-to-world matrix, which
                // includes its scale, is applied before projecting.
                Vector3 m_realPos = gameObject.transform.localToWorldMatrix.MultiplyPoint3x4(m_pos);

                colors[index] = getPointColor(m_realPos);

                index++;
            }
        }
        return colors;
    }

   

    #endregion
}
