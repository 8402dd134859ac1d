/*
 * Runs the app through the start program's text commands (screen, wait, send, key, track, feed,
 * touch) and checks scenes, panels, clips, textures, logs and files after each step. Start
 * rebuilds the app, sends Engine.log into this test's list, clears Engine.errors and waits past
 * the splash; StartAR goes on into the AR scene. Do runs command lines in order and then fails if
 * any error was recorded. The engine's state is static and shared, so parallel test runs are
 * turned off for the whole assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the app does, each driving the start program's commands from a fresh
/// start, then the rules it rests on.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each line passed to Engine.log lands here. Start does not clear it, so when a test restarts,
    /// earlier lines stay and checks such as Assert.Single count across every start.
    /// </summary>
    readonly List<string> log = new List<string>();

    /// <summary>
    /// The log is hooked before Program.Start so start-up messages are caught. The default 320x180
    /// screen is 16:9 and 320x240 is 4:3. Waiting 2.1 s is enough for the splash to hand over to
    /// the start scene.
    /// </summary>
    void Start(TargetType book = TargetType.Volcano, string screen = "screen 320 180")
    {
        Engine.log = log.Add;
        Engine.errors.Clear();
        Program.Start(book);
        Do(screen, "wait 2.1");
    }

    /// <summary>
    /// The 3 s wait covers the loading scene. The assert makes any later test step fail early if
    /// the AR scene never opened.
    /// </summary>
    void StartAR(TargetType book = TargetType.Volcano, string screen = "screen 320 180")
    {
        Start(book, screen);
        Do("send StartUIController.ShowChooseBookUI", "wait 3");
        Assert.Equal("ARScene", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Errors are checked once, after all the lines have run, so a failure names the whole batch
    /// rather than the line that caused it.
    /// </summary>
    void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
        Assert.Empty(Engine.errors);
    }

    /// <summary>
    /// Gives the first live component of type T, or null when none matches. A null name matches any
    /// object.
    /// </summary>
    static T Find<T>(string name = null) where T : Component
    {
        return Engine.Live<T>().FirstOrDefault(c => name == null || c.name == name);
    }

    /// <summary>
    /// An object counts as shown when GameObject.Find returns it by name.
    /// </summary>
    static bool Active(string name)
    {
        return GameObject.Find(name) != null;
    }

    /// <summary>A picture whose left half is red and right half blue, fed to the device camera.</summary>
    void FeedRedBlue()
    {
        Texture2D picture = new Texture2D(4, 2);
        // Index i runs across the 4x2 pixels. Columns 0 and 1 (i % 4 < 2) are red and columns 2
        // and 3 are blue, so i = 5 gives red and i = 6 gives blue.
        picture.SetPixels(Enumerable.Range(0, 8).Select(i => i % 4 < 2 ? new Color(1, 0, 0) : new Color(0, 0, 1)).ToArray());
        string path = Path.Combine(Path.GetTempPath(), "feed.png");
        File.WriteAllBytes(path, picture.EncodeToPNG());
        Do("feed " + path);
    }

    /// <summary>Found on the red half, wholly on screen, so the page is cut and the model shown.</summary>
    void ColourModel(TargetType book = TargetType.Volcano)
    {
        FeedRedBlue();
        // The 0.2 s wait gives the cut and the model time to appear before the caller checks them.
        Do("track " + book + " found -110 0 300", "wait 0.2");
    }

    [Fact]
    public void SplashLeavesForTheStartScreen()
    {
        Start();
        Assert.Equal("StartUIScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IntroVideoThenButtons()
    {
        Start(screen: "screen 320 240");
        // The 4:3 screen picks the iPad intro and the 16:9 default picks the phone one.
        Assert.Equal("ipad_intro", Find<VideoPlayer>().clip.name);
        Start();
        VideoPlayer video = Find<VideoPlayer>();
        Assert.Equal("phone_intro", video.clip.name);
        Assert.False(Active("HelpButton"));
        // At 5.1 s in all, the loop clip runs and Help is shown, while the AR button comes a
        // second later.
        Do("wait 3");
        Assert.Equal("phone_loop", video.clip.name);
        Assert.True(video.isPlaying);
        Assert.True(Active("HelpButton"));
        Assert.False(Active("ARButton"));
        Do("wait 1");
        Assert.True(Active("ARButton"));
        // Eleven more seconds of looping still leave exactly one end message, so the event fires
        // for the intro and not for each pass of the loop.
        Do("wait 11");
        Assert.Equal("phone_loop", video.clip.name);
        Assert.Single(log, "End reached!");
    }

    [Fact]
    public void StartScreenPanels()
    {
        Start();
        // Waiting 4 s first lets the start buttons appear.
        Do("wait 4", "send StartUIController.ShowBookInfoUI");
        Assert.True(Active("BookInfoUI"));
        Assert.False(Active("StartUI"));
        Assert.False(Active("VideoImage"));
        Do("send StartUIController.ShowStartUI");
        Assert.False(Active("BookInfoUI"));
        Assert.True(Active("VideoImage"));
        Assert.Equal("Stand", Find<Animator>("ARButton").state);
        // StartUI's own methods switch the same panels as StartUIController's.
        Do("send StartUI.ShowBookInfoUI");
        Assert.False(Active("StartUI"));
        Do("send StartUI.ShowStartUI");
        Assert.True(Active("StartUI"));
        // The 0.1 s wait lets the scene change that was queued for the end of the frame take
        // effect.
        Do("send StartUI.ShowChooseBookUI", "wait 0.1");
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DoubleEscapeQuits()
    {
        Start();
        // The first Escape only shows the toast, and a second Escape while the toast is up quits.
        Do("key Escape");
        Assert.Equal("再按一次返回键退出", Find<Text>("Toast").text);
        Assert.False(Engine.quit);
        Do("key Escape");
        Assert.True(Engine.quit);

        // Once the toast has gone, one press only toasts again.
        Start();
        Do("key Escape", "wait 1.1");
        Assert.False(Active("Toast"));
        Do("key Escape");
        Assert.False(Engine.quit);
        Assert.True(Active("Toast"));

        StartAR();
        // In the AR scene, the press after the 1.1 s gap only toasts again, and the third press,
        // made within the toast, quits.
        Do("key Escape", "wait 1.1", "key Escape");
        Assert.False(Engine.quit);
        Do("key Escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LoadingClimbsTo30BeforeTheARScene()
    {
        Start();
        Do("send StartUIController.ShowChooseBookUI", "wait 0.04");
        List<int> shown = new List<int>();
        // Steps 1/30 s frames through the loading scene and records each new percent value,
        // skipping frames where the text is still null or unchanged. The asserts need the values
        // to start at 1, end at 30 and rise strictly.
        while (SceneManager.GetActiveScene().name == "LoadingScene")
        {
            string text = Find<Text>("Progress").text;
            if (text != null && (shown.Count == 0 || shown.Last() != int.Parse(text.TrimEnd('%'))))
            {
                shown.Add(int.Parse(text.TrimEnd('%')));
            }
            Engine.Frame(1f / 30);
        }
        Assert.Equal(1, shown[0]);
        Assert.Equal(30, shown.Last());
        Assert.True(shown.Zip(shown.Skip(1), (a, b) => a < b).All(up => up));
        Assert.Equal("ARScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ARSceneSetUpForEveryBook()
    {
        // Every book value is checked from its own fresh start.
        foreach (TargetType book in System.Enum.GetValues(typeof(TargetType)))
        {
            StartAR(book);
            Camera camera = Find<Camera>();
            // The AR camera draws into the shared render texture, sized to the 320-pixel screen
            // width, and ARCameraImage shows that same texture.
            Assert.Same(ControllerUtil.renderTexture, camera.targetTexture);
            Assert.Equal(320, camera.targetTexture.width);
            Assert.Same(ControllerUtil.renderTexture, ControllerUtil.ARCameraImage.texture);
            Assert.NotNull(ControllerUtil.GetARUIController().ssdk);
            Assert.Equal(book.ToString(), Find<ImageTargetBehaviour>().TrackableName);
            Assert.Equal("100%", Find<LoadingOnePefabs>()._progress.text);
            Assert.False(Active("LoadingUI"));
        }
    }

    [Fact]
    public void ScanningCutsThePageAndColoursTheModel()
    {
        StartAR();
        FeedRedBlue();
        // Partly on screen: no cut, the scan tip stays.
        Do("track Volcano found 300 0 300", "wait 0.2");
        Assert.Equal("tip_scan", Find<Image>("Tips").sprite.name);
        Assert.False(Active("VolcanoModel"));
        Do("track Volcano lost");
        Assert.Equal("tip_choose_book", Find<Image>("Tips").sprite.name);

        ColourModel();
        Assert.Contains("识别成功请等待。。。", log);
        // The cut is 256x256 and its mean is pure red, so it came only from the red half of the
        // fed picture.
        Texture2D cut = (Texture2D)Find<MeshRenderer>().material.mainTexture;
        Assert.Equal(256, cut.width);
        Assert.Equal(256, cut.height);
        Assert.Equal(new Color(1, 0, 0), Program.Mean(cut));
        Assert.Equal("Volcano_intro", Find<AudioSource>("Camera").clip.name);
        Assert.Equal("First", Find<Animator>("VolcanoModel").state);
        Assert.True(Active("ARUI"));

        // Lost: the model stays where it stood, now in front of the camera.
        Vector3 before = GameObject.Find("VolcanoModel").transform.position;
        // Positions are compared through ToString, which rounds, so tiny float drift from moving
        // the model under the camera does not fail the test.
        Do("track Volcano lost", "wait 0.1");
        Transform model = GameObject.Find("VolcanoModel").transform;
        Assert.Equal("Camera", model.parent.name);
        Assert.Equal(before.ToString(), model.position.ToString());
        Do("track Volcano found", "wait 0.1");
        Assert.Equal("ImageTarget", model.parent.name);
    }

    [Fact]
    public void ARScreenPanels()
    {
        StartAR();
        // The two arrays share an index with UIType, so i = 2 means PhotoUI and the UIType value
        // 2. Each call must leave only that panel shown, and IsARStart is true only for HelpUI and
        // ARUI.
        string[] panels = { "HelpUI", "ARUI", "PhotoUI", "BaiKeUI" };
        string[] shows = { "ShowOrCloseHelpUI", "ShowOrARControllerUI", "ShowOrARPhotoUI", "ShowOrCloseBaiKeUI" };
        for (int i = 0; i < panels.Length; i++)
        {
            Do("send ARUIController." + shows[i] + " true");
            Assert.Equal(new[] { panels[i] }, panels.Where(Active));
            Assert.Equal((UIType)i, ControllerUtil.GetARUIController().getCurrentUIType());
            Assert.Equal(i < 2, ControllerUtil.IsARStart);
        }
        // While the encyclopedia is up, a found page is not scanned.
        Do("track Volcano found", "wait 0.2");
        Assert.False(Active("VolcanoModel"));
        Assert.Equal(new[] { "BaiKeUI" }, panels.Where(Active));
        Do("send ARUIController.OpenDownloadUrl");
        Assert.Contains("OpenURL http://ar.books.example/wiw2/image/index.html", log);
        Do("send ARUIController.BackToHome", "wait 0.1");
        Assert.Equal("StartUIScene", SceneManager.GetActiveScene().name);
        // BackToHome has left the AR scene, so StartAR is needed again before BackStartUI can be
        // tried.
        StartAR();
        Do("send ARUIController.BackStartUI", "wait 0.1");
        Assert.Equal("StartUIScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PhotoTakenAndSaved()
    {
        StartAR();
        ColourModel();
        // RenderTexture.active must be null both before and after the photo, so taking it does not
        // leave a render target set.
        Assert.Null(RenderTexture.active);
        Do("send ARUIController.Photo");
        Assert.Null(RenderTexture.active);
        Sprite photo = Find<Image>("Photo").sprite;
        Assert.Equal(320, photo.texture.width);
        // The mean red of the 320-wide photo must be 0.5 to two decimal places.
        Assert.Equal(0.5f, Program.Mean(photo.texture).r, 2);
        Assert.True(Active("PhotoUI"));

        string[] before = Directory.GetFiles(Application.persistentDataPath, "*.png");
        Do("send ARUIController.PhotoSave");
        // Single needs exactly one new PNG. The files are deleted at the end of this block so that
        // a later run still finds only one.
        string saved = Directory.GetFiles(Application.persistentDataPath, "*.png").Except(before).Single();
        string album = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), "wiw", Path.GetFileName(saved));
        Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(album));
        Texture2D read = new Texture2D(2, 2);
        read.LoadImage(File.ReadAllBytes(album));
        Assert.Equal(0.5f, Program.Mean(read).r, 2);
        Assert.Equal("图片已保存到相册", Find<Text>("Toast").text);
        Assert.True(Active("ARUI"));
        File.Delete(saved);
        File.Delete(album);

        // Front camera: the AR controls are hidden and the screen is read at the end of the frame.
        Do("send ARUIController.ChangeCamera", "send ARUIController.Photo");
        Assert.False(Active("ARUI"));
        Assert.False(Active("PhotoUI"));
        Do("wait 0.04");
        Assert.True(Active("PhotoUI"));
        Assert.Equal(0.5f, Program.Mean(Find<Image>("Photo").sprite.texture).r, 2);
    }

    [Fact]
    public void SharePhoto()
    {
        StartAR();
        ColourModel();
        Do("send ARUIController.Photo", "send ARUIController.SharePhoto");
        Assert.True(File.Exists("/sdcard/SharePhoto0.png"));
        // No share has happened at 0.4 s but it has by 0.6 s, and the temporary file is removed
        // afterwards. The next share uses index 1.
        Do("wait 0.4");
        Assert.DoesNotContain(log, l => l.StartsWith("ShareSDK"));
        Do("wait 0.2");
        Assert.Contains("ShareSDK: share /sdcard/SharePhoto0.png (What is What, http://ar.books.example/wiw2/image/index.html)", log);
        Assert.False(File.Exists("/sdcard/SharePhoto0.png"));
        Do("send ARUIController.SharePhoto", "wait 0.6");
        Assert.Contains(log, l => l.StartsWith("ShareSDK: share /sdcard/SharePhoto1.png"));
    }

    [Fact]
    public void CameraSwitchAndRefresh()
    {
        StartAR(TargetType.MysteryRobot);
        ColourModel(TargetType.MysteryRobot);
        ParticleSystem light = Find<ParticleSystem>("Light");
        light.Play();
        // Switching to the front camera mirrors the camera image (x scale -1) and stops the light
        // effect; switching back restores a scale of 1.
        Do("send ARUIController.ChangeCamera");
        Assert.True(TooleSDKInit.isCamera_Front());
        Assert.Equal(-1, ControllerUtil.ARCameraImage.rectTransform.localScale.x);
        Assert.False(light.isPlaying);
        Do("send ARUIController.ChangeCamera");
        Assert.False(TooleSDKInit.isCamera_Front());
        Assert.Equal(1, ControllerUtil.ARCameraImage.rectTransform.localScale.x);

        // Refresh returns to the back camera even after a switch to the front one. It removes the
        // model, shows Help and stops the narration.
        Do("send ARUIController.ChangeCamera", "send ARUIController.Refresh");
        Assert.False(TooleSDKInit.isCamera_Front());
        Assert.Equal(1, ControllerUtil.ARCameraImage.rectTransform.localScale.x);
        Assert.False(Active("MysteryRobotModel"));
        Assert.Null(ControllerUtil.currentModel);
        Assert.True(Active("HelpUI"));
        Assert.False(Find<AudioSource>("Camera").isPlaying);
        // The page still in view is scanned and cut again.
        Do("wait 0.1");
        Assert.True(Active("MysteryRobotModel"));
    }

    [Fact]
    public void VolcanoPlaysAndErupts()
    {
        StartAR();
        ColourModel();
        AudioSource narration = Find<AudioSource>("Camera");
        Do("send ARUIController.PlayAnimation", "wait 1");
        Assert.Equal("Volcano_play", narration.clip.name);
        Assert.True(Active("One shot audio") == false);
        // A second PlayAnimation leaves the narration at about 1 s instead of starting it over.
        Do("send ARUIController.PlayAnimation");
        Assert.Equal(1, narration.time, 1);
        // After 11.6 s of play in all, the eruption, the lava object and its one-shot sound are
        // present.
        Do("wait 10.6");
        Assert.True(Find<ParticleSystem>("Eruption").isPlaying);
        Assert.True(Active("Yanjiang"));
        Assert.Equal("Volcano_effect", Find<AudioSource>("One shot audio").clip.name);

        // HideBackGround toggles, so calling it twice brings the background back.
        Do("send ARUIController.HideBackGround");
        Assert.False(Active("BackGround"));
        Do("send ARUIController.HideBackGround");
        Assert.True(Active("BackGround"));

        // Stopped before 11.5 s: no eruption.
        Do("send VolcanoAnimatorAndClipController.StopPlayAnimation", "send ARUIController.PlayAnimation", "wait 5");
        Do("send VolcanoAnimatorAndClipController.StopPlayAnimation", "wait 7");
        Assert.False(Find<ParticleSystem>("Eruption").isPlaying);
        Assert.False(Active("Yanjiang"));
    }

    [Fact]
    public void OtherModelsPlay()
    {
        StartAR(TargetType.MysteryRobot);
        ColourModel(TargetType.MysteryRobot);
        Transform robot = GameObject.Find("MysteryRobotModel").transform;
        Do("send ARUIController.PlayAnimation", "wait 0.5");
        // Half a second of play leaves the robot at 0.15, that is 0.5 × 0.3.
        Assert.Equal(0.5f * 0.3f, robot.localScale.x, 4);
        Assert.Equal("Play", Find<Animator>("Robot").state);
        Assert.Equal("MysteryRobot_play", Find<AudioSource>("Camera").clip.name);
        // Shrunk on the page, it still enters the screen at MaxScale times its page size (100).
        Do("track MysteryRobot lost", "wait 0.1");
        // Once lost, the scale is 200, which is MaxScale 2 times the page size of 100, whatever
        // the shrunken scale was before.
        Assert.Equal(200f, robot.localScale.x, 2);

        StartAR(TargetType.SpaceTravel);
        ColourModel(TargetType.SpaceTravel);
        MeshRenderer astronaut = Find<MeshRenderer>();
        Do("send ARUIController.PlayAnimation", "wait 12.1");
        astronaut.material = new Material { name = "astronaut_walk" };
        // The material is swapped by hand, and then play followed by stop must set the standing
        // material back.
        Do("send ARUIController.PlayAnimation", "send SpaceTravelAnimatorAndClipController.StopPlayAnimation");
        Assert.Equal("astronaut_stand", astronaut.material.name);

        StartAR(TargetType.ChangeableWeather);
        ColourModel(TargetType.ChangeableWeather);
        AudioSource narration = Find<AudioSource>("Camera");
        // Before PlayAnimation, the weather audio event leaves the intro clip playing.
        Do("send TreeShadowEvent.PlayCHangeAbleAudio 1");
        Assert.Equal("ChangeableWeather_intro", narration.clip.name);
        Do("send ARUIController.PlayAnimation", "send TreeShadowEvent.PlayCHangeAbleAudio 1", "send TreeShadowEvent.TreeShadowAppear 1");
        Assert.Equal("weather_1", narration.clip.name);
        // Several one-shot sources may be alive, so the most recent one is checked.
        Assert.Equal("weather_fx_1", Engine.Live<AudioSource>().Last(a => a.name == "One shot audio").clip.name);
        Assert.Equal("tree_rain", Find<TreeShadowEvent>().changeMaterial.mainTexture.name);
    }

    [Fact]
    public void EncyclopediaPages()
    {
        StartAR();
        ColourModel();
        // Page n is paired with audio number n + 2, so page 1 plays 3 and page 3 plays 5. Left is
        // hidden on the first page and Right on the last. Closing returns to ARUI and stops the
        // narration.
        Do("send ARUIController.ShowBaiKeUI", "wait 0.2");
        Assert.True(Active("BaiKeUI"));
        Image page = Find<Image>("BaikeBG");
        AudioSource narration = Find<AudioSource>("Camera");
        Assert.Equal("Assets/Texture/BaikeImage/Volcano/1.png", page.sprite.name);
        Assert.Equal("Assets/Audios/Volcano/语音3.wav", narration.clip.name);
        Assert.False(Active("LeftBtn"));
        Do("send ARUIController.BaiKeChangeRightClick", "send ARUIController.BaiKeChangeRightClick");
        Assert.Equal("Assets/Texture/BaikeImage/Volcano/3.png", page.sprite.name);
        Assert.Equal("Assets/Audios/Volcano/语音5.wav", narration.clip.name);
        Assert.Equal("point_active", Find<Image>("Point2").sprite.name);
        Assert.Equal("point", Find<Image>("Point0").sprite.name);
        Assert.False(Active("RightBtn"));
        Do("send ARUIController.BaiKeChangeLeftClick");
        Assert.Equal("Assets/Texture/BaikeImage/Volcano/2.png", page.sprite.name);
        Assert.True(Active("LeftBtn") && Active("RightBtn"));
        Do("send ARUIController.CloseBaiKeUI");
        Assert.True(Active("ARUI"));
        Assert.False(narration.isPlaying);

        StartAR(TargetType.CarWorld, "screen 320 240");
        ColourModel(TargetType.CarWorld);
        Do("send ARUIController.ShowBaiKeUI", "wait 0.2");
        // On a 4:3 screen the iPad page images are used.
        Assert.Equal("Assets/Texture/BaikeImage/CarWorld/ipad1.png", Find<Image>("BaikeBG").sprite.name);
    }

    [Fact]
    public void TouchRotatesAndPinchScales()
    {
        StartAR(TargetType.MysteryRobot);
        ColourModel(TargetType.MysteryRobot);
        Transform model = GameObject.Find("MysteryRobotModel").transform;
        // A 5-pixel drag to the right turns the model by -50° about y. Only y and w are compared
        // because the turn is about y alone.
        Quaternion turned = model.localRotation * Quaternion.Euler(0, -50, 0);
        Do("touch 100 100", "touch 105 100");
        Assert.Equal(turned.y, model.localRotation.y, 4);
        Assert.Equal(turned.w, model.localRotation.w, 4);

        // Moving the fingers from 10 to 250 pixels apart scales both the model (0.5 × 1.48) and
        // the light's start size by 1.48.
        Do("touch 100 100 110 100", "touch 50 100 300 100");
        Assert.Equal(0.5f * 1.48f, model.localScale.x, 4);
        Assert.Equal(1.48f, Find<ParticleSystem>("Light").startSize, 4);
        // Clamped to MaxScale 2, then to MinScale 0.3.
        Do("touch 0 100 1000 100");
        Assert.Equal(1f, model.localScale.x, 4);
        Do("touch 100 100 110 100", "touch 100 100 101 100", "touch 100 100 101 100");
        Assert.Equal(0.15f, model.localScale.x, 4);
    }

    [Fact]
    public void AutoImageFollowsTheScreenShape()
    {
        Start();
        // The background sprite follows the screen shape: 320x180 gives 16x9 and 320x240 gives
        // 4x3.
        Assert.Equal("background_16x9", Find<Image>("Background").sprite.name);
        Start(screen: "screen 320 240");
        Assert.Equal("background_4x3", Find<Image>("Background").sprite.name);
    }
}
