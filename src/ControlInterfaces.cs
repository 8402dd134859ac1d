using UnityEngine;

/// <summary>
/// The scanning flow's steps, as the AR screen shows them.
/// </summary>
public interface ProcessControlInterface
{
    void ResetUI();
    void StartScanning();
    void AllImageIn(bool isAllIn);
    void EndScanning();
    void OutScanning();
}

/// <summary>
/// What the AR screen's buttons ask of the current model.
/// </summary>
public interface UIButtonClickInterface
{
    void PlayAnimation();
    void HideBackGround();
    void StopPlayAnimation();
    Sprite[] getBaikeImage();
    AudioClip[] getBaikeIntroduceClips();
}

/// <summary>
/// Where the model is about to go.
/// </summary>
public interface ModelEventInterface
{
    void ModelWillInTarget();
    void ModelWillInScreen();
    void ModelWillRemove();
    void ChangeCamera();
}

/// <summary>
/// Fills the ImageCutManager's full-screen texture with the camera picture.
/// </summary>
public interface GetImageInterface
{
    void getScreenImage();
}
