/*
 * Texture, narration and effect hooks for a model nested under an animator controller.
 * PlayCHangeAbleAudio plays narration by index while the parent
 * ChangeableWeatherAnimatorAndClipController is playing. PlayAnimationEnded hands the end to the
 * parent controller and stops the effect started here.
 */
using UnityEngine;

public class TreeShadowEvent : MonoBehaviour {
    public Texture[] tex;

    public Material changeMaterial;

    public AudioClip[] ChangeAbleAudios;

    public AudioClip[] effectAudios;

    protected AudioSource audioEffectSource;

    public void TreeShadowAppear(int index)
    {
        // Changing the material asset alters every renderer that uses it, not only this one.
        changeMaterial.mainTexture = tex[index];
    }

    void PlayAnimationEnded()
    {
        GetComponentInParent<ModelAnimatorAndClipController>().PlayAnimationEnded();
        StopSoundEffect(audioEffectSource);
    }

    void PlayCHangeAbleAudio(int index)
    {
        if (GetComponentInParent<ChangeableWeatherAnimatorAndClipController>().GetPlaying())
        {
            ControllerUtil.GetARUIController().CurrentAudioSource.clip = ChangeAbleAudios[index];
            ControllerUtil.GetARUIController().CurrentAudioSource.time = 0;
            ControllerUtil.GetARUIController().CurrentAudioSource.Play();
            // Index 0 is narration only, so effectAudios[0] is never played; other indexes need an
            // entry in both arrays.
            if (index != 0)
            {
                audioEffectSource = ModelAnimatorAndClipController.PlayClipAtPoint(effectAudios[index], gameObject.transform.position, 1);
            }
        }
    }

    void StopSoundEffect(AudioSource audio)
    {
        if (audio == null)
        {
            return;
        }
        if (audio.enabled)
        {
            audio.enabled = false;
            Destroy(audio.gameObject);
        }
    }
}
