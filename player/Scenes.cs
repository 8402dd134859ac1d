/*
 * Builds the scenes and prefabs in code and registers them with Engine by name, so a later
 * LoadScene or prefab request runs the matching builder. Each builder creates GameObjects with the
 * needed components and sets the fields that the app's scripts read. The book passed to Register
 * is captured by the ARScene builder, and ImageTarget prefabs are registered for every book. The
 * helpers at the end make named UI objects, 1x1 sprites, silent audio clips and animation clips of
 * set lengths, so Program.Show can print what is shown by these names.
 */
using System;
using System.Linq;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

/// <summary>
/// The scenes and prefabs as the editor would have laid them out: their objects, components and
/// the fields set in the inspector, with blank placeholder art.
/// </summary>
public static class Scenes
{
    public static void Register(TargetType book)
    {
        Engine.RegisterScene("SplashScene", () =>
        {
            GameObject splash = new GameObject("Splash", typeof(SplashController));
            // The splash animation's last frame calls ChangeStartScene.
            splash.AddComponent<Animator>().runtimeAnimatorController = Controller(Anim("Splash", 2, "ChangeStartScene"));
        });
        Engine.RegisterScene("StartUIScene", StartUIScene);
        Engine.RegisterScene("LoadingScene", () =>
        {
            // The RectTransform is given at creation so the canvas is a UI object before its
            // script is added.
            LoadingSceneUI loading = new GameObject("Canvas", typeof(RectTransform)).AddComponent<LoadingSceneUI>();
            loading._progress = Add<Text>("Progress", loading.transform);
            loading.slider = Add<Slider>("Slider", loading.transform);
        });
        Engine.RegisterScene("ARScene", () =>
        {
            // ShareSDK is on the same object as LoadingOnePefabs.
            LoadingOnePefabs loading = new GameObject("LoadingOnePefabs", typeof(ShareSDK)).AddComponent<LoadingOnePefabs>();
            // The book given at Start decides which page this AR scene loads.
            loading.mTargetType = book;
            loading.LoadingUI = UI("LoadingUI", null);
            // Progress and Slider sit under LoadingUI, not under the loader itself.
            loading._progress = Add<Text>("Progress", loading.LoadingUI.transform);
            loading.slider = Add<Slider>("Slider", loading.LoadingUI.transform);
        });
        Engine.RegisterPrefab("ARCamera", () =>
        {
            GameObject arCamera = new GameObject("ARCamera");
            // The MainCamera tag lets Camera.main find this camera for Track. MainControlManager
            // finds the "ARCamera" object and takes this child camera from it.
            GameObject camera = new GameObject("Camera", typeof(Camera), typeof(AudioSource)) { tag = "MainCamera" };
            camera.transform.parent = arCamera.transform;
            return arCamera;
        });
        Engine.RegisterPrefab("Canvas", Canvas);
        foreach (TargetType each in Enum.GetValues(typeof(TargetType)))
        {
            // Copying the loop value gives each registered builder its own book to build.
            TargetType target = each;
            // CarWorld is registered as "ImageTarget/carWorld", and every other book under its
            // enum name, such as "ImageTarget/Volcano".
            Engine.RegisterPrefab("ImageTarget/" + (target == TargetType.CarWorld ? "carWorld" : target.ToString()), () => ImageTarget(target));
        }
    }

    static void StartUIScene()
    {
        GameObject canvas = UI("Canvas", null);
        StartUIController start = canvas.AddComponent<StartUIController>();
        StartUI startUI = canvas.AddComponent<StartUI>();
        start.VideoImage = Add<RawImage>("VideoImage", canvas.transform);
        start.mVideoPlayer = Add<VideoPlayer>("VideoPlayer", canvas.transform);
        start.mVideoPlayer.isLooping = true;
        // StartUIController and StartUI get the same panel object, so both scripts act on one
        // StartUI, and likewise on BookInfoUI below.
        start.StartUI = startUI.mStartUI = UI("StartUI", canvas.transform);
        start.BookInfoUI = startUI.BookInfoUI = UI("BookInfoUI", canvas.transform);
        start.BookInfoUI.SetActive(false);
        // The Help and AR buttons each carry an Animator beside the Button, and both start hidden.
        start.HelpButton = UI("HelpButton", start.StartUI.transform, typeof(Button), typeof(Animator));
        start.ARButton = UI("ARButton", start.StartUI.transform, typeof(Button), typeof(Animator));
        start.HelpButton.SetActive(false);
        start.ARButton.SetActive(false);
        start.Phonevideoclips = new[] { new VideoClip("phone_intro", 3), new VideoClip("phone_loop", 5) };
        start.Ipadvideoclips = new[] { new VideoClip("ipad_intro", 3), new VideoClip("ipad_loop", 5) };
        AutoImage auto = canvas.AddComponent<AutoImage>();
        // One background image goes with one 16:9 sprite and one 4:3 sprite, listed at the same
        // index.
        auto.NeedAutoImage = new[] { Add<Image>("Background", canvas.transform) };
        auto.Image16x9 = new[] { Blank("background_16x9") };
        auto.Image4x3 = new[] { Blank("background_4x3") };
    }

    static GameObject Canvas()
    {
        // TooleSDKInit is created with the canvas and then fetched below, so ARUIController holds
        // the instance on its own object.
        GameObject canvas = UI("Canvas", null, typeof(TooleSDKInit));
        ARUIController ar = canvas.AddComponent<ARUIController>();
        ar.toolesdk = canvas.GetComponent<TooleSDKInit>();
        Add<RawImage>("Image", canvas.transform);
        ar.tipsImage = Add<Image>("Tips", canvas.transform);
        // Tip sprites, in order, are for scanning, recognised and choosing a book.
        ar.tipsSprites = new[] { Blank("tip_scan"), Blank("tip_recognised"), Blank("tip_choose_book") };
        ar.HelpUI = UI("HelpUI", canvas.transform);
        ar.HelpImage = UI("HelpImage", ar.HelpUI.transform);
        ar.ARUI = UI("ARUI", canvas.transform);
        ar.HideBackGroundBtn = Add<Button>("HideBackGroundBtn", ar.ARUI.transform);
        ar.PhotoUI = UI("PhotoUI", canvas.transform);
        ar.photoing = Add<Image>("Photo", ar.PhotoUI.transform);
        ar.BaiKeUI = UI("BaiKeUI", canvas.transform);
        ar.BaikeBGImage = Add<Image>("BaikeBG", ar.BaiKeUI.transform);
        // Three encyclopedia points named Point0 to Point2 share the two sprites below, one for a
        // normal point and one for the active point.
        ar.BaikePoints = Enumerable.Range(0, 3).Select(i => Add<Image>("Point" + i, ar.BaiKeUI.transform)).ToArray();
        ar.BaikePointsSprite = new[] { Blank("point"), Blank("point_active") };
        ar.leftBtn = UI("LeftBtn", ar.BaiKeUI.transform, typeof(Button));
        ar.rightBtn = UI("RightBtn", ar.BaiKeUI.transform, typeof(Button));
        return canvas;
    }

    /// <summary>
    /// The book's page, 200 x 150 units (the transform's scale is the longer side), and its model
    /// with the controller of the book's kind.
    /// </summary>
    static GameObject ImageTarget(TargetType book)
    {
        GameObject target = new GameObject("ImageTarget", typeof(ImageEvent));
        ImageTargetBehaviour behaviour = target.AddComponent<ImageTargetBehaviour>();
        behaviour.mTrackableName = book.ToString();
        // With size 200 x 150 and a scale of 200 for the longer side, MainManager's corners fall
        // at ±0.5 along x and ±150 / 200 / 2 = ±0.375 along z.
        behaviour.size = new Vector2(200, 150);
        target.transform.localScale = Vector3.one * 200;

        GameObject root = new GameObject(book + "Model");
        root.transform.parent = target.transform;
        // The model root is half the page's scale, and ModelManager stores this local pose to
        // restore it on the page.
        root.transform.localScale = Vector3.one * 0.5f;
        GameObject model = root;
        if (book == TargetType.MysteryRobot)
        {
            // The robot turns and scales on a parent that holds its light effects.
            root.AddComponent<JiQiRenEffectControler>();
            root.AddComponent<ModelScaleEvent>();
            Add<ParticleSystem>("Light", root.transform);
            model = new GameObject("Robot");
            model.transform.parent = root.transform;
        }
        ScaleAndRotate sar = root.AddComponent<ScaleAndRotate>();
        // Only the robot's ScaleAndRotate has isChangeChildren set, because its turning root holds
        // the Robot child and the light.
        sar.isChangeChildren = book == TargetType.MysteryRobot;
        Type kind = book == TargetType.Volcano ? typeof(VolcanoAnimatorAndClipController)
            : book == TargetType.MysteryRobot ? typeof(MysteryRobotAnimatorAndClipController)
            : book == TargetType.SpaceTravel ? typeof(SpaceTravelAnimatorAndClipController)
            : book == TargetType.ChangeableWeather ? typeof(ChangeableWeatherAnimatorAndClipController)
            : typeof(ModelAnimatorAndClipController);
        // The Animator holds First, Stand and Play clips of 3, 2 and 12 seconds, matching the
        // lengths of the controller's own clips below.
        model.AddComponent<Animator>().runtimeAnimatorController = Controller(Anim("First", 3), Anim("Stand", 2), Anim("Play", 12));
        MeshRenderer renderer = model.AddComponent<MeshRenderer>();
        // ModelManager sets the cut picture as mainTexture on every renderer under the root, so it
        // lands on this material.
        renderer.material = new Material { name = book + "_page" };
        // The cast requires each selected kind to derive from ModelAnimatorAndClipController.
        ModelAnimatorAndClipController controller = (ModelAnimatorAndClipController)model.AddComponent(kind);
        // Only the play clip ends in an event, which calls PlayAnimationEnded when it finishes.
        controller.clip = new[] { Anim(book + "_first", 3), Anim(book + "_stand", 2), Anim(book + "_play", 12, "PlayAnimationEnded") };
        controller.AnimatorIntroduceClip = new[] { Clip(book + "_intro"), Clip(book + "_play") };
        controller.audioclip = Clip(book + "_effect");
        controller.CanHideBackGround = true;
        controller.BackGroundObject = UI("BackGround", model.transform);

        VolcanoAnimatorAndClipController volcano = controller as VolcanoAnimatorAndClipController;
        if (volcano != null)
        {
            volcano.FirstPS = new[] { Add<ParticleSystem>("Smoke", model.transform) };
            volcano.SecondPS = new[] { Add<ParticleSystem>("Eruption", model.transform) };
            volcano.Yanjiang = UI("Yanjiang", model.transform);
        }
        MysteryRobotAnimatorAndClipController robot = controller as MysteryRobotAnimatorAndClipController;
        if (robot != null)
        {
            robot.hideBackObjs = new[] { UI("BackGround2", model.transform) };
        }
        if (book == TargetType.SpaceTravel)
        {
            Yuhangyuan yuhangyuan = model.AddComponent<Yuhangyuan>();
            // The astronaut script gets the model's own renderer, along with walk and stand
            // materials.
            yuhangyuan.Mr = renderer;
            yuhangyuan.material = new[] { new Material { name = "astronaut_walk" }, new Material { name = "astronaut_stand" } };
        }
        if (book == TargetType.ChangeableWeather)
        {
            // The tree has two textures, and three weather clips plus three effect clips listed in
            // matching order.
            TreeShadowEvent tree = Add<TreeShadowEvent>("Tree", model.transform);
            tree.changeMaterial = new Material { name = "tree" };
            tree.tex = new Texture[] { new Texture2D(1, 1) { name = "tree_sun" }, new Texture2D(1, 1) { name = "tree_rain" } };
            tree.ChangeAbleAudios = new[] { Clip("weather_0"), Clip("weather_1"), Clip("weather_2") };
            tree.effectAudios = new[] { Clip("weather_fx_0"), Clip("weather_fx_1"), Clip("weather_fx_2") };
        }
        return target;
    }

    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform always comes first, and the requested components are added after it. A
        // null parent leaves the object at the root.
        GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.transform.parent = parent;
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return UI(name, parent, typeof(T)).GetComponent<T>();
    }

    static Sprite Blank(string name)
    {
        // The 1x1 texture carries the name, so Show prints, for example, "sprite tip_scan 1x1".
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    static AudioClip Clip(string name)
    {
        // 44100 * 4 mono samples at 44100 Hz make a clip four seconds long.
        return AudioClip.Create(name, 44100 * 4, 1, 44100, false);
    }

    /// <summary>A clip of that length; the function named, if any, is its event at the end.</summary>
    static AnimationClip Anim(string name, float length, string endEvent = null)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        if (endEvent != null)
        {
            // The event time equals the clip's length, so it fires on the last frame.
            clip.events = new[] { new AnimationEvent { time = length, functionName = endEvent } };
        }
        return clip;
    }

    static RuntimeAnimatorController Controller(params AnimationClip[] clips)
    {
        return new RuntimeAnimatorController { animationClips = clips };
    }
}
