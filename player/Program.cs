using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Stands in for the phone running the built game: builds the scene, runs frames of 1/60 s and turns typed
/// commands into taps and clicks. `dotnet run --project player [DATA_FOLDER]`, then one command a line.
/// </summary>
public class Program
{
    public const string DEFAULT_DATA_FOLDER = "player-data";

    private readonly Scene scene;

    public Program(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        World.Reset();
        Application.persistentDataPath = Path.GetFullPath(dataFolder);
        scene = new Scene();
        World.RunFrame();
    }

    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Program player = new Program(args.Length > 0 ? args[0] : DEFAULT_DATA_FOLDER);
        Console.WriteLine("Commands: show, click PATH, tap, wait SECONDS, quit");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
                Console.Write(player.Run(line.Trim()));
            }
        }
        player.Quit();
    }

    // Runs one command and returns what it has to say.
    public string Run(string command)
    {
        string[] words = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "show":
                return Show();
            case "click":
                return words.Length < 2 ? "usage: click PATH\n" : Click(words[1].Trim());
            case "tap":
                Tap();
                return string.Empty;
            case "wait":
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return "usage: wait SECONDS\n";
                }
                World.RunFrames(seconds);
                return string.Empty;
            default:
                return "unknown command: " + words[0] + " (show, click PATH, tap, wait SECONDS, quit)\n";
        }
    }

    public void Tap()
    {
        World.SetMouseButton(true);
        World.RunFrame();
        World.SetMouseButton(false);
        World.RunFrame();
    }

    // The app pauses and closes, so the game saves its progress.
    public void Quit()
    {
        World.Quit();
        Console.WriteLine("The game was closed.");
    }

    public string Click(string path)
    {
        GameObject target = ActiveObjects().FirstOrDefault(entry => ("/" + entry.Key).EndsWith("/" + path)).Value;
        if (target == null)
        {
            return "nothing active at " + path + "\n";
        }
        string targetPath = PathOf(target);
        bool responded = World.Click(target);
        // A finger rests a moment: what the click opened starts before the next look.
        World.RunFrame();
        return (responded ? "clicked " : "nothing responds at ") + targetPath + "\n";
    }

    //------------------------------------------------------------------
    // What the screen shows
    //------------------------------------------------------------------

    // One line per visible UI element: texts, sprites, buttons and toggles. What lies inside a clickable
    // element is shown on its line. Then one line on the play field.
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (KeyValuePair<string, GameObject> entry in ActiveObjects())
        {
            GameObject obj = entry.Value;
            if (!(obj.transform is RectTransform) || ClickableAncestor(obj) != null)
            {
                continue;
            }
            List<string> parts = Describe(obj);
            if (IsClickable(obj))
            {
                foreach (Transform child in obj.GetComponentsInChildren<Transform>().Skip(1))
                {
                    parts.AddRange(Describe(child.gameObject));
                }
            }
            if (parts.Count > 0)
            {
                screen.Append(entry.Key).Append("  ").Append(string.Join(" ", parts)).Append('\n');
            }
        }
        return screen.Append(ShowField()).ToString();
    }

    private List<string> Describe(GameObject obj)
    {
        List<string> parts = new List<string>();
        Text text = obj.GetComponent<Text>();
        if (text != null)
        {
            parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
        }
        Image image = obj.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            parts.Add("[" + image.sprite.name + "]");
        }
        if (image != null && !image.color.Equals(Color.white))
        {
            parts.Add(image.color.r + image.color.g + image.color.b == 0f ? "(dark)" : "(" + image.color + ")");
        }
        Button button = obj.GetComponent<Button>();
        if (button != null)
        {
            parts.Add(button.enabled && button.interactable ? "<button>" : "<button, not responding>");
        }
        UnityEngine.UI.Toggle toggle = obj.GetComponent<UnityEngine.UI.Toggle>();
        if (toggle != null)
        {
            parts.Add(toggle.isOn ? "<toggle on>" : "<toggle off>");
        }
        if (obj.GetComponents<MonoBehaviour>().Any(behaviour => behaviour is IPointerClickHandler))
        {
            parts.Add("<clickable>");
        }
        if (obj == scene.LifesPanel)
        {
            parts.Add("width=" + obj.GetComponent<RectTransform>().sizeDelta.x.ToString("0.##", CultureInfo.InvariantCulture));
        }
        return parts;
    }

    private static bool IsClickable(GameObject obj)
    {
        return obj.GetComponents<IPointerClickHandler>().Length > 0;
    }

    private static GameObject ClickableAncestor(GameObject obj)
    {
        for (Transform current = obj.transform.parent; current != null; current = current.parent)
        {
            if (IsClickable(current.gameObject))
            {
                return current.gameObject;
            }
        }
        return null;
    }

    private static string ShowField()
    {
        List<string> drops = new List<string>();
        string crusher = "no crusher";
        foreach (GameObject root in World.Roots.Where(root => root.activeInHierarchy))
        {
            if (root.GetComponent<DropBehaviour>() != null)
            {
                drops.Add(root.tag + " y=" + root.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture));
            }
            if (root.GetComponent<CrusherBehaviour>() != null)
            {
                // The jaws stand one unit apart from the middle when open, and meet when closed.
                float gap = root.transform.Find("RightCrusher").localPosition.x;
                crusher = "crusher " + root.name.Replace("(Clone)", string.Empty) + (gap > 0.99f ? " open" : gap < 0.01f ? " closed" : " moving");
            }
        }
        string time = Time.timeScale == 0f ? ", paused" : string.Empty;
        return "Field: " + crusher + time + "; drops: " + (drops.Count == 0 ? "none" : string.Join(", ", drops)) + "\n";
    }

    //------------------------------------------------------------------
    // Paths
    //------------------------------------------------------------------

    // The active objects by path, in hierarchy order. Siblings of the same name are told apart by [n].
    private static List<KeyValuePair<string, GameObject>> ActiveObjects()
    {
        List<KeyValuePair<string, GameObject>> found = new List<KeyValuePair<string, GameObject>>();
        foreach (GameObject root in World.Roots)
        {
            AddActive(root, root.name, found);
        }
        return found;
    }

    private static void AddActive(GameObject obj, string path, List<KeyValuePair<string, GameObject>> found)
    {
        if (!obj.activeInHierarchy)
        {
            return;
        }
        found.Add(new KeyValuePair<string, GameObject>(path, obj));
        foreach (Transform child in obj.transform)
        {
            AddActive(child.gameObject, path + "/" + SegmentOf(child), found);
        }
    }

    private static string SegmentOf(Transform transform)
    {
        if (transform.parent == null)
        {
            return transform.name;
        }
        List<Transform> namesakes = transform.parent.Cast<Transform>().Where(sibling => sibling.name == transform.name).ToList();
        return namesakes.Count == 1 ? transform.name : transform.name + "[" + (namesakes.IndexOf(transform) + 1) + "]";
    }

    private static string PathOf(GameObject obj)
    {
        string path = SegmentOf(obj.transform);
        for (Transform current = obj.transform.parent; current != null; current = current.parent)
        {
            path = SegmentOf(current) + "/" + path;
        }
        return path;
    }
}
