/*
 * Reads a book name from the first argument, builds the app's starting state, then feeds it one
 * text command per line from standard input. Commands drive the screen size, time, keys, touches
 * and component calls. They also report tracking, feed a camera picture, or print the live object
 * tree. Start has to run before any Run call, because it registers the scenes and prefabs that the
 * first scene load needs. Track, Show, Describe and Name turn commands into tracker reports or
 * readable lines of the scene's state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

/// <summary>
/// The start: loads SplashScene, then runs one command a line from standard input until the input
/// ends or the app quits. See the README for the commands.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The book name is matched ignoring case, so "volcano" selects Volcano. A name that is not
        // in TargetType makes Enum.Parse throw before anything starts.
        Start(args.Length > 0 ? (TargetType)Enum.Parse(typeof(TargetType), args[0], true) : TargetType.CarWorld);
        string line;
        // The loop ends either when the app sets Engine.quit or when standard input reaches its
        // end and ReadLine returns null.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>A fresh start of the app: rear camera, nothing fed, SplashScene.</summary>
    public static void Start(TargetType book)
    {
        // The phone's storage, where the scripts write fixed paths.
        Directory.CreateDirectory("/sdcard");
        // Registration comes before LoadScene, so SplashScene and the later scenes and prefabs can
        // be found by name.
        Scenes.Register(book);
        Engine.quit = false;
        Engine.cameraPicture = null;
        // Stopping and reinitialising with the rear camera undoes any earlier switch to the front
        // camera, so every Start begins from the same direction.
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
        CameraDevice.Instance.Start();
        Engine.LoadScene("SplashScene");
    }

    public static void Run(string line)
    {
        // Removing empty entries lets words be separated by several spaces, and a blank line
        // yields no words.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return;
        }
        // Every word after the command gets a number, and a word that does not parse becomes 0, so
        // n[i] always lines up with w[i + 1]. The invariant culture makes "1.5" parse the same on
        // any locale.
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        switch (w[0])
        {
            case "screen":
                Engine.SetScreen((int)n[0], (int)n[1]);
                break;
            case "wait":
                Engine.Run(n[0]);
                break;
            case "key":
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                break;
            case "touch":
                // Numbers are paired into points, and an odd last number is dropped. For example,
                // "touch 10 20 30" gives one point at (10, 20).
                Engine.Touch(Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray());
                break;
            case "send":
                // The word has the form TypeName.Method, and the call goes to every live component
                // whose short type name matches. The optional third word is passed as the
                // argument, or null when it is absent.
                string[] call = w[1].Split('.');
                foreach (Component c in Engine.Live<Component>().Where(c => c.GetType().Name == call[0]))
                {
                    Engine.Send(c, call[1], w.Length > 2 ? w[2] : null);
                }
                break;
            case "track":
                // The page name and "found" or "lost" also take slots in n, so the offset is
                // n[2..4], the words after them. For example, "track Volcano found 0 0 300" gives
                // n = {0, 0, 0, 0, 300}. Fewer than three offset numbers fall back to 300 units
                // straight ahead.
                Track(w[1], w[2] == "found", n.Length > 4 ? new Vector3(n[2], n[3], n[4]) : new Vector3(0, 0, 300));
                break;
            case "feed":
                Engine.cameraPicture = new Texture2D(2, 2);
                Engine.cameraPicture.LoadImage(File.ReadAllBytes(w[1]));
                break;
            case "show":
                // Only root objects that are active are listed, and Show then descends through
                // their children.
                foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy && g.transform.parent == null))
                {
                    Show(g.transform, "");
                }
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// The tracker's report: a found page stands at that offset from the AR camera, facing it,
    /// with its top up the screen.
    /// </summary>
    static void Track(string name, bool found, Vector3 offset)
    {
        TrackableBehaviour target = UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(t => t.TrackableName == name);
        if (target == null)
        {
            // A page with no ImageTarget in the scene is reported and nothing else changes.
            Console.WriteLine("no target " + name);
            return;
        }
        if (found)
        {
            Transform camera = Camera.main.transform;
            target.transform.position = camera.TransformPoint(offset);
            // Turning -90 degrees about x points the page's local y toward the camera and its
            // local z along the camera's up.
            target.transform.rotation = camera.rotation * Quaternion.Euler(-90, 0, 0);
        }
        // A lost page keeps its last position, and only its status changes.
        target.OnTrackerUpdate(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
    }

    static void Show(Transform t, string indent)
    {
        // Components that Describe returns null for are left out, and an object with none left
        // prints its name alone.
        string shows = string.Join(", ", t.gameObject.components.Select(Describe).Where(s => s != null));
        Console.WriteLine(indent + t.name + (shows.Length > 0 ? ": " + shows : ""));
        // Children are filtered by their own active flag, and each level indents two more spaces.
        foreach (Transform child in t.children.Where(c => c.gameObject.activeSelf))
        {
            Show(child, indent + "  ");
        }
    }

    static string Describe(Component c)
    {
        if (c is Image) return "sprite " + Name(((Image)c).sprite);
        if (c is RawImage) return "texture " + Name(((RawImage)c).texture) + " scale " + c.transform.localScale;
        if (c is Text) return "text \"" + ((Text)c).text + "\"";
        if (c is Slider) return "slider " + ((Slider)c).value;
        if (c is Button) return "button" + (((Button)c).interactable ? "" : " (not interactable)");
        // An audio source appears only while it plays.
        if (c is AudioSource) return ((AudioSource)c).isPlaying ? "playing " + Name(((AudioSource)c).clip) : null;
        if (c is VideoPlayer) return "video " + Name(((VideoPlayer)c).clip) + (((VideoPlayer)c).isPlaying ? " playing" : "");
        if (c is Animator) return "animator " + ((Animator)c).state + (((Animator)c).GetBool("play") ? " (play)" : "");
        if (c is ParticleSystem) return "particles " + (((ParticleSystem)c).isPlaying ? "playing" : "stopped") + " size " + ((ParticleSystem)c).startSize;
        if (c is Renderer) return "material " + Name(((Renderer)c).material) + " texture " + Name(((Renderer)c).material.mainTexture);
        return null;
    }

    /// <summary>An object's name; a texture's size too, and the mean colour of one with no name.</summary>
    static string Name(UnityEngine.Object o)
    {
        Sprite sprite = o as Sprite;
        // A sprite is described through its texture, and any other non-texture object by its name
        // alone.
        Texture texture = sprite != null ? sprite.texture : o as Texture;
        if (o == null)
        {
            return "none";
        }
        if (texture == null)
        {
            return o.name;
        }
        string shown = (texture.name ?? texture.GetType().Name) + " " + texture.width + "x" + texture.height;
        if (texture.name != null || !(texture is Texture2D))
        {
            return shown;
        }
        return shown + " mean " + Mean((Texture2D)texture);
    }

    /// <summary>The mean colour of a texture's pixels.</summary>
    public static Color Mean(Texture2D texture)
    {
        Color[] p = texture.GetPixels();
        // Alpha is not averaged, and the three-argument Color leaves it at 1.
        return new Color(p.Average(x => x.r), p.Average(x => x.g), p.Average(x => x.b));
    }
}
