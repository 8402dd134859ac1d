/*
 * Volcano variant that stages its eruption in time rather than through the base PlayAnimation.
 * Starting play narrates entry 1 and starts a coroutine. After 11.5 s the coroutine sets the
 * animator's play flag, switches from the FirstPS particle systems to SecondPS, shows Yanjiang and
 * plays the effect clip. Init, the stand clip and stop restore the pre-eruption state, and stop
 * also cancels a pending eruption. isFirst records whether an eruption has happened since the last
 * reset, so a replay restores that state first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VolcanoAnimatorAndClipController : ModelAnimatorAndClipController {

    public ParticleSystem[] FirstPS;
    public ParticleSystem[] SecondPS;

    public GameObject Yanjiang;

    private bool isFirst = true;

    private IEnumerator mEruption;
    public override void InitModelAndAnimation()
    {
        base.InitModelAndAnimation();
        PlayOrStopPS(FirstPS, true);
        PlayOrStopPS(SecondPS, false);
        Yanjiang.SetActive(false);
        isFirst = true;
    }

    public override void PlayStandClip()
    {
        base.PlayStandClip();
        PlayOrStopPS(FirstPS, true);
        PlayOrStopPS(SecondPS, false);
        Yanjiang.SetActive(false);
    }
    public override void PlayAnimation()
    {
        // Does not call base.PlayAnimation, so nothing crossfades at start; the animator's play
        // flag waits for the coroutine.
        if (!isPlaying)
        {
            isPlaying = true;
            if (!isFirst)
            {
                PlayOrStopPS(FirstPS, true);
                PlayOrStopPS(SecondPS, false);
                Yanjiang.SetActive(false);
            }
            PlayClips(1);



            mEruption = PlayEruption();
            StartCoroutine(mEruption);
            
        }
    }

    public override void StopPlayAnimation()
    {
        base.StopPlayAnimation();
        PlayOrStopPS(FirstPS, true);
        PlayOrStopPS(SecondPS, false);
        Yanjiang.SetActive(false);
        isPlaying = false;
        isFirst = true;
        // mEruption stays null until PlayAnimation has run; before that there is nothing to cancel.
        if (mEruption != null)
        {
            StopCoroutine(mEruption);
        }
    }

    IEnumerator PlayEruption()
    {
        yield return new WaitForSeconds(11.5f);
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        anim.SetBool("play", true);
        PlayOrStopPS(FirstPS, false);
        PlayOrStopPS(SecondPS, true);
        isFirst = false;
        Yanjiang.SetActive(true);
        PlayAudioEffect(audioclip);
    }

    void PlayOrStopPS(ParticleSystem[] PSArr, bool flag)
    {
        foreach (var ps in PSArr)
        {
            if (flag)
            {
                // Simulate with time 0 and restart true rewinds each system and its children
                // before Play, so a replay begins fresh; Stop lets live particles finish.
                ps.Simulate(0.0f, true, true);
                ps.Play();
            }
            else
            {
                ps.Stop();
            }
        }
    }

    public override void ModelWillInTarget()
    {
        Debug.Log("ModelWillInTarget");
        // Takes ScaleAndRotate from a parent, unlike the base class.
        if (sar == null)
        {
            Debug.Log("sar == null");
            sar = GetComponentInParent<ScaleAndRotate>();
        }
        sar.ResetScale();
    }

    public override void ModelWillInScreen()
    {
        Debug.Log("ModelWillInScreen");
        if (sar == null)
        {
            Debug.Log("sar == null");
            sar = GetComponentInParent<ScaleAndRotate>();
        }
        sar.ResetScale();

    }
}
