using UnityEngine;
using UnityEngine.UI;

public enum UIType
{
    HelpUI,
    ARUI,
    PhotoUI,
    BaiKeUI
}

public enum TargetType
{
    CarWorld,
    ChangeableWeather,
    ExploringTheMoon,
    MysteryRobot,
    SpaceTravel,
    Volcano
}

/// <summary>
/// What the AR scene's parts share: the screen controller, the camera's render texture and the
/// RawImage that shows it, the model now shown, and whether the AR panels are up (IsARStart).
/// </summary>
public static class ControllerUtil
{
    public static bool IsARStart = false;

    public static ARUIController mARUIController;

    public static RawImage ARCameraImage;

    public static RenderTexture renderTexture;

    //当前显示的模型
    public static UIButtonClickInterface currentModel;

    public static string GetStartUISceneName()
    {
        return "StartUIScene";
    }

    public static ARUIController GetARUIController()
    {
        return mARUIController;
    }
}
