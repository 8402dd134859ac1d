using UnityEngine;
using Vuforia;

/// <summary>
/// The device camera's direction, and the switch between the front and rear cameras.
/// </summary>
public class TooleSDKInit : MonoBehaviour
{
    public static bool isCamera_Front()
    {
        return CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT;
    }

    /// <summary>
    /// Restarts the device camera the other way round and tells the current model.
    /// </summary>
    public static void ChangeCamera()
    {
        CameraDevice.CameraDirection direction = isCamera_Front() ? CameraDevice.CameraDirection.CAMERA_BACK : CameraDevice.CameraDirection.CAMERA_FRONT;
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();
        CameraDevice.Instance.Init(direction);
        CameraDevice.Instance.Start();

        ModelEventInterface model = ControllerUtil.currentModel as ModelEventInterface;
        if (model != null)
        {
            model.ChangeCamera();
        }
    }
}
