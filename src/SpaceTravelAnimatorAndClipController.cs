/*
 * Variant for a model with a Yuhangyuan component on the same object. After each init and each
 * stop it unlocks the Yuhangyuan material swap and applies material 1. When the play animation
 * ends it locks the swap, so later YuhangyuanFoot calls do nothing. The remaining overrides only
 * call the base class.
 */
using UnityEngine;

public class SpaceTravelAnimatorAndClipController : ModelAnimatorAndClipController {

    // Use this for initialization
    public override void InitModelAndAnimation()
    {
        if (CanHideBackGround)
        {
            BackGroundObject.SetActive(false);
        }

        base.InitModelAndAnimation();
        GetComponent<Yuhangyuan>().isFirst = true;
        GetComponent<Yuhangyuan>().YuhangyuanFoot(1);

    }
    public override void PlayStandClip()
    {
        base.PlayStandClip();
    }

    public override void PlayAnimationEnded()
    {
        base.PlayAnimationEnded();
        GetComponent<Yuhangyuan>().isFirst = false;
    }

    public override void StopPlayAnimation()
    {
        base.StopPlayAnimation();
        GetComponent<Yuhangyuan>().isFirst = true;
        GetComponent<Yuhangyuan>().YuhangyuanFoot(1);


    }
    public override void PlayAnimation()
    {
        base.PlayAnimation();

    }

    public override void HideBackGround()
    {
        base.HideBackGround();
    }
}
