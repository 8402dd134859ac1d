/*
 * Variant for a model whose ScaleAndRotate sits on a parent: extra background objects follow the
 * base background, and starting the play animation shrinks the model frame by frame. PlayAnimation
 * records the current tracked scale, then Update multiplies the model scale by scaleFactor each
 * frame while playing, until that record drops to MinScale or below. Entering the screen jumps the
 * model to MaxScale, and entering the target or changing camera also resets a light effect on a
 * parent JiQiRenEffectControler.
 */
using UnityEngine;

public class MysteryRobotAnimatorAndClipController : ModelAnimatorAndClipController {

    public GameObject[] hideBackObjs;

    public float scaleFactor = 0.8f;

    /// <summary>
    /// Running product of the shrink since PlayAnimation. With defaults 1, 0.8 and MinScale 0.3 it
    /// goes 0.8, 0.64, 0.512, 0.41, 0.328, 0.262 and stops after six frames, while SetModelScale
    /// stops the model itself at 0.3.
    /// </summary>
    float trackedScale = 1;

    // Use this for initialization
    public override void InitModelAndAnimation()
    {
        base.InitModelAndAnimation();
        foreach (var item in hideBackObjs)
        {
            item.SetActive(true);
        }
    }

    public override void HideBackGround()
    {
        base.HideBackGround();
        foreach (var item in hideBackObjs)
        {
            item.SetActive(!item.activeSelf);
        }
    }
    public override void ModelWillInTarget()
    {
        // Looks on parents, unlike the base class, which looks on this object.
        if (sar == null)
        {
            sar = GetComponentInParent<ScaleAndRotate>();
        }
        //添加销毁灯光特效
        gameObject.GetComponentInParent<JiQiRenEffectControler>().ResetLightPS();
        sar.ResetScale();
    }

    public override void PlayAnimation()
    {
        if (!isPlaying)
        {
            BackGroundObject.SetActive(true);
            foreach (var item in hideBackObjs)
            {
                item.SetActive(true);
            }

            // sar must already be set here by one of the ModelWill or ChangeCamera calls.
            trackedScale = sar.GetScale();
        }

        base.PlayAnimation();

    }

    public override void ModelWillInScreen()
    {
        Debug.Log("ModelWillInScreen");
        if (sar == null)
        {
            sar = GetComponentInParent<ScaleAndRotate>();
        }
        // The scale from the page (pinch or shrink) is undone back to 1, then multiplied by
        // MaxScale, so the model enters the screen at full size, for example 2 with the default
        // values.
        sar.SetModelScale(1 / sar.GetScale());
        sar.SetModelScale(sar.MaxScale);

    }

    public override void ChangeCamera()
    {
        // The base call may fill sar from this object if it is still null, rather than from a
        // parent.
        base.ChangeCamera();
        //添加销毁灯光特效
        gameObject.GetComponentInParent<JiQiRenEffectControler>().ResetLightPS();
    }
    void Update()
    {
        if (isPlaying)
        {
            if (sar == null)
            {
                sar = GetComponentInParent<ScaleAndRotate>();
            }
            if (trackedScale > sar.MinScale)
            {
                sar.SetModelScale(scaleFactor);
                trackedScale = trackedScale * scaleFactor;
            }
        }
    }
}
