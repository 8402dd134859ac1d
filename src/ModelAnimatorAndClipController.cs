/*
 * Drives one AR model: on enable it swaps three clips into an animator override controller, then
 * plays stand, play and stop states while narrating through the AR UI's shared audio source.
 * Encyclopedia sprites and narration clips come from inspector arrays, or from asset bundles under
 * StreamingAssets when those arrays are null. The bundles are loaded in coroutines and keyed by
 * the parent image target's name. Sound effects play on AudioSources added to one shared
 * GameObject, and the newest source is kept so it can be stopped. Three of the four
 * ModelEventInterface methods reset the scale tracked by a ScaleAndRotate, and subclasses override
 * the virtual methods while reusing anim, isPlaying, sar and audioEffectSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using System.IO;

public class ModelAnimatorAndClipController : MonoBehaviour, UIButtonClickInterface, ModelEventInterface {

    /// <summary>
    /// Narration by index for PlayClips: entry 0 plays with the stand clip and entry 1 when the
    /// play animation starts, so at least two entries are needed.
    /// </summary>
    public AudioClip[] AnimatorIntroduceClip;

    public AudioClip[] BaikeIntroduceClips;

    public Sprite[] BaikeImage9x16;

    public Sprite[] BaikeImage3x4;

    /// <summary>
    /// Needs at least three entries: 0, 1 and 2 replace the controller's clips named First, Stand
    /// and Play in InitModelAndAnimation.
    /// </summary>
    public AnimationClip[] clip;

    /// <summary>
    /// Passed to the AR UI to enable its hide-background click; when true, BackGroundObject must be
    /// set, since init activates it.
    /// </summary>
    public bool CanHideBackGround = false;
    public GameObject BackGroundObject;

    //是否播放动画
    protected Animator anim;
    /// <summary>
    /// Set by PlayAnimation and cleared by PlayAnimationEnded, StopPlayAnimation and init; it keeps
    /// PlayAnimation from restarting a play that is already running.
    /// </summary>
    protected bool isPlaying = false;

    /// <summary>
    /// Chosen in Awake from the two inspector sets; only a null value makes getBaikeImage load from
    /// a bundle.
    /// </summary>
    private Sprite[] BaikeImage;
    private bool isIpad;

    private string targetName;

    /// <summary>
    /// Filled lazily on first use; subclasses look it up on a parent instead, and whichever method
    /// fills it first decides which component every later call uses.
    /// </summary>
    protected ScaleAndRotate sar;

    public AudioClip audioclip;

    /// <summary>
    /// Newest source returned by PlayAudioEffect, kept so StopAudioEffect can stop it.
    /// </summary>
    protected AudioSource audioEffectSource;

    void Awake()
    {
        anim = GetComponent<Animator>();
        ImageTargetBehaviour ImgTargetBehaviour = GetComponentInParent<ImageTargetBehaviour>();
        // Needs an ImageTargetBehaviour on this object or above it; its trackable name becomes the
        // key for every bundle and asset path built later.
        targetName = ImgTargetBehaviour.TrackableName;

        // Width over height picks the sprite set: 1920x1080 gives 1.78, at least 1.6, so the 9x16
        // set; 2048x1536 gives 1.33, so the 3x4 set.
        float Baikewidthxheight = (float)Screen.width / Screen.height;
        if (Baikewidthxheight >= 1.6)
        {//phone
            BaikeImage = BaikeImage9x16;
        }
        else
        {//ipad
            BaikeImage = BaikeImage3x4;
        }
    }

    void OnEnable()
    {
        InitModelAndAnimation();
    }

    void OnDisable()
    {
        UnloadAsset();
    }
    /// <summary>
    /// 获取动画播放状态
    /// </summary>
    /// <returns>playing</returns>
    public bool GetPlaying()
    {
        return isPlaying;
    }
    /// <summary>
    /// 初始化模型和动画
    /// </summary>
    public virtual void InitModelAndAnimation()
    {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }
        // The override wraps the current controller and replaces clips by their original clip
        // names. Assigning it back makes the animator use the swapped clips. Each enable wraps
        // whatever controller is current, including one made by an earlier enable.
        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.runtimeAnimatorController = anim.runtimeAnimatorController;
        overrideController["First"] = clip[0];
        overrideController["Stand"] = clip[1];
        overrideController["Play"] = clip[2];
        anim.runtimeAnimatorController = overrideController;

        ControllerUtil.GetARUIController().SetHideBackGroundClickEnable(CanHideBackGround);

        if (CanHideBackGround)
        {
            BackGroundObject.SetActive(true);
        }

        // Each enable starts in the non-playing state with the animator's play flag cleared.
        isPlaying = false;
        anim.SetBool("play", false);

    }

    public virtual void PlayStandClip()
    {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }
        // Jumps straight to the First state with no blend, and restarts narration entry 0.
        anim.Play("First");
        PlayClips(0);
    }

    public virtual void PlayAnimationEnded()
    {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }
        // Clears the play flag without forcing a state, so the animator follows its own
        // transitions; TreeShadowEvent reaches this through the parent controller.
        anim.SetBool("play", false);
        isPlaying = false;
    }

    public virtual void StopPlayAnimation()
    {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }
        // Unlike PlayAnimationEnded, this also jumps to Stand at once and stops the current sound
        // effect.
        anim.SetBool("play", false);
        anim.Play("Stand");
        StopAudioEffect();
        isPlaying = false;
    }


    public virtual void PlayClips(int index)
    {
        // Replaces whatever the shared AR UI audio source holds and restarts it from 0 s, so
        // narration already playing there is cut off.
        ControllerUtil.GetARUIController().CurrentAudioSource.clip = AnimatorIntroduceClip[index];
        ControllerUtil.GetARUIController().CurrentAudioSource.time = 0;
        ControllerUtil.GetARUIController().CurrentAudioSource.Play();

    }

    private IEnumerator PlayClipsNextFrame(int index)
    {
        yield return AnimatorIntroduceClip;
        ControllerUtil.GetARUIController().CurrentAudioSource.clip = AnimatorIntroduceClip[index];
        ControllerUtil.GetARUIController().CurrentAudioSource.time = 0;
        ControllerUtil.GetARUIController().CurrentAudioSource.Play();
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    public virtual void PlayAnimation()
    {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }

        // Only a model not already playing starts: the play bool is set, Play is blended in over
        // 0.3 s, narration entry 1 starts and, if set, audioclip plays as a 3D effect at the
        // model.
        if (!isPlaying)
        {
            anim.SetBool("play", true);

            anim.CrossFade("Play", 0.3f);

            isPlaying = true;
            PlayClips(1);

            if (audioclip != null)
            {
                PlayAudioEffect(audioclip);
            }
            
        }
    }
    /// <summary>
    /// 隐藏背景
    /// </summary>
    public virtual void HideBackGround()
    {
        // Toggles rather than hides, so a second call shows the background again.
        BackGroundObject.SetActive(!BackGroundObject.activeSelf);

    }
    public virtual Sprite[] getBaikeImage()
    {
        // Only a null array triggers loading. The coroutine fills BaikeImage after its first
        // yield, a frame later, so this call returns the value held before loading and later calls
        // see the loaded sprites.
        if (BaikeImage == null)
        {
            LoadBaiKeImage();
        }
        return BaikeImage;
    }

    public virtual AudioClip[] getBaikeIntroduceClips()
    {
        // Same pattern as getBaikeImage: loading starts only for a null array and finishes a frame
        // after this call returns.
        if (BaikeIntroduceClips == null)
        {
            StartCoroutine(LoadAudios());
        }
        return BaikeIntroduceClips;
    }

    public virtual GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void LoadBaiKeImage()
    {
        StartCoroutine(BaikeImageCreate());

    }

    IEnumerator BaikeImageCreate() {


        string path = Application.streamingAssetsPath;

        float Baikewidthxheight = (float)Screen.width / Screen.height;

        // Uses the same 1.6 width-over-height cut as Awake to pick the phone or ipad bundle and
        // the asset name prefix.
        if (Baikewidthxheight >= 1.6)
        {//phone
            path += "/BaikeImage/phone";
            isIpad = false;
        }
        else
        {//ipad
            path += "/BaikeImage/ipad";
            isIpad = true;
        }
        Debug.Log("loading:" + path);

        AssetBundle ab = AssetBundle.LoadFromFile(path);
        // LoadFromFile has already loaded the bundle; yielding the object only waits one frame.
        yield return ab;

        BaikeImage = new Sprite[3];
        // Asset names are this folder plus an optional ipad prefix and a number from 1 to 3, for
        // example Assets/Texture/BaikeImage/<target>/ipad2.png for slot 1 on the ipad path. png
        // wins over jpg, and a slot with neither stays null.
        string url = "Assets/Texture/BaikeImage/" + targetName + "/";
        if (isIpad) {
            url += "ipad";
        }

        for (int k = 0; k < 3; k++)
        {
            int j = k + 1;

            if (ab.Contains(url + j + ".png")) {
                BaikeImage[k] = ab.LoadAsset<Sprite>(url + j + ".png");
            } else if (ab.Contains(url + j + ".jpg")) {
                BaikeImage[k] = ab.LoadAsset<Sprite>(url + j + ".jpg");
            } else {
                Debug.Log("Don't Have :" + url + j + ".png");
            }
        }
        // Unload(false) frees the bundle but keeps the sprites already loaded from it alive in
        // BaikeImage.
        ab.Unload(false);
        ab = null;
    }

    IEnumerator LoadAudios() {

        // The bundle file name uses the lowercased target name, while asset names inside keep the
        // original case.
        string path = Application.streamingAssetsPath + "/Audio/" + targetName.ToLower() + ".audio";
        Debug.Log("loading:" + path);

        AssetBundle ab = AssetBundle.LoadFromFile(path);
        yield return ab;

        BaikeIntroduceClips = new AudioClip[3];
        string url = "Assets/Audios/" + targetName + "/语音";
        // k runs from 2 to 4, so files 语音3 to 语音5 fill slots 0 to 2; a missing file leaves its
        // slot null.
        for (int k = 2; k < 5; k++)
        {
            int j = k + 1;

            AudioClip ac = ab.LoadAsset<AudioClip>(url + j + ".wav");
            if (k < 2) {
                continue;
            }
            BaikeIntroduceClips[k - 2] = ac;
        }
        
        ab.Unload(false);
        ab = null;
    }

    void UnloadAsset()
    {

        // Runs on disable and frees assets that no object references any more.
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 通过读取二进制流加载过大的图片会崩溃严重
    /// </summary>
    private void LoadBaiKeImageByPNG()
    {
        string path = Application.streamingAssetsPath + "/BaikeImage/" + targetName + "/";

        float Baikewidthxheight = (float)Screen.width / Screen.height;

        if (Baikewidthxheight < 1.6)
        {//ipad
            path += "ipad";
        }




        BaikeImage = new Sprite[3];
        for (int k = 0; k < 3; k++)
        {
            int j = k + 1;
            FileStream fileStream;
            try
            {
                fileStream = new FileStream(path + j + ".png", FileMode.Open, FileAccess.Read);
            }
            catch (System.Exception)
            {
                fileStream = new FileStream(path + j + ".jpg", FileMode.Open, FileAccess.Read);
            }
            fileStream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, (int)fileStream.Length);

            fileStream.Close();
            fileStream.Dispose();
            fileStream = null;

            Texture2D texture = new Texture2D(2,2);
            texture.LoadImage(bytes);
            BaikeImage[k] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            texture = null;
        }
    }
    #region ModelEventInterface

    public virtual void ModelWillInTarget()
    {
        // ResetScale only sets the tracked factor back to 1; the transform keeps its current size,
        // so later clamping counts from there.
        if(sar == null)
        {
            sar = GetComponent<ScaleAndRotate>();
        }
        sar.ResetScale();
    }

    public virtual void ModelWillInScreen()
    {
        if (sar == null)
        {
            sar = GetComponent<ScaleAndRotate>();
        }
        sar.ResetScale();

    }

    /// <summary>
    /// Does nothing here; overrides can react to removal.
    /// </summary>
    public virtual void ModelWillRemove()
    {

    }

    public virtual void ChangeCamera()
    {
        if (sar == null)
        {
            sar = GetComponent<ScaleAndRotate>();
        }
        sar.ResetScale();


    }
    #endregion
    #region audio

    public void PlayAudioEffect(AudioClip audio)
    {
        // Keeps only the newest source, so an earlier effect still playing is no longer tracked by
        // StopAudioEffect.
        audioEffectSource = PlayClipAtPoint(audio, gameObject.transform.position, 1);
    }


    public void StopAudioEffect()
    {
        StopSoundEffect(audioEffectSource);
    }
    /**
	 * 在指定的位置中开启一段Clip
	 * @param	clip
	 * @param	position
	 * @param	volume
	 * @return
	*/
    public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
    {
        // Every call reuses a single GameObject found by name and adds a new AudioSource to it, so
        // overlapping effects share one position, the one set by the latest call.
        GameObject obj = GameObject.Find("One shot audio");
        if (obj == null)
        {
            obj = new GameObject("One shot audio");
        }

        obj.transform.position = position;
        AudioSource source = (AudioSource)obj.AddComponent(typeof(AudioSource));

        source.clip = clip;
        // Fully 3D with no Doppler shift; a minDistance of 400 keeps the volume at full within 400
        // units of the listener.
        source.spatialBlend = 1;
        source.dopplerLevel = 0;
        source.minDistance = 400;
        source.volume = volume;
        source.Play();

        // Only this effect's source goes when its clip ends, so later effects on the shared object
        // play on. The lifetime scales with timeScale, with a floor of 0.01 so a paused game still
        // gets a positive delay. For example, a 4 s clip at timeScale 0.5 is destroyed after 2 s.
        Destroy(source, clip.length * ((Time.timeScale >= 0.01f) ? Time.timeScale : 0.01f));

        return source;
    }
    /// <summary>
    /// 关闭音效
    /// </summary>
    /// <param name="audio"></param>
    public void StopSoundEffect(AudioSource audio)
    {
        // A destroyed source compares equal to null, so stopping after the clip ended and its
        // source was destroyed returns here.
        if (audio == null)
        {
            return;
        }
        if (audio.enabled)
        {
            audio.enabled = false;
            // Destroys the whole shared One shot audio object, which removes every effect source
            // on it; the next PlayClipAtPoint creates a new object.
            Destroy(audio.gameObject);
        }
    }
    #endregion
}
