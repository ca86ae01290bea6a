// The start: plays the Unity player's part. Sets the data folders, registers the scenes, builds "Update", runs frames
// and takes typed commands (screen, click NAME [N], type NAME TEXT, drag NAME DX DY, quit).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        Application.persistentDataPath = data >= 0 ? Path.GetFullPath(args[data + 1])
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "design-home");
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Scenes.Register();
        SceneManager.LoadScene("Update");

        var input = new ConcurrentQueue<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Enqueue(line); input.Enqueue("quit"); }) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            Engine.Step();
            while (input.TryDequeue(out string line))
            {
                string[] words = line.Trim().Split(' ', 2);
                if (words[0] == "quit") { PlayerPrefs.Save(); return 0; }
                else if (words[0] == "screen") Console.Write(Screen());
                else if (words[0] == "click" && words.Length > 1)
                {
                    // "NAME N": the Nth shown object of that name
                    string name = words[1].Trim();
                    int space = name.LastIndexOf(' ');
                    if (space < 0 || !int.TryParse(name.Substring(space + 1), out int n) || n < 1) n = 1;
                    else name = name.Substring(0, space).TrimEnd();
                    Console.WriteLine(Click(name, n) ? "clicked " + words[1] : "nothing to click named " + words[1]);
                }
                else if (words[0] == "type" && words.Length > 1)
                {
                    string[] field = words[1].Split(' ', 2);
                    Console.WriteLine(Type(field[0], field.Length > 1 ? field[1] : "") ? "typed into " + field[0] : "no input field named " + field[0]);
                }
                else if (words[0] == "drag" && words.Length > 1)
                {
                    string[] drag = words[1].Trim().Split(' ');
                    int n = drag.Length;
                    if (n > 2 && int.TryParse(drag[n - 2], out int dx) && int.TryParse(drag[n - 1], out int dy))
                    {
                        string name = string.Join(" ", drag, 0, n - 2);
                        Console.WriteLine(Drag(name, dx, dy) ? "dragged " + name : "nothing to drag named " + name);
                    }
                    else Console.WriteLine("drag NAME DX DY");
                }
                else if (words[0] != "") Console.WriteLine("commands: screen | click NAME [N] | type NAME TEXT | drag NAME DX DY | quit");
            }
            Thread.Sleep(15);
        }
        PlayerPrefs.Save(); // as the player does when it quits
        return 0;
    }

    static bool Shown(GameObject g)
    {
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0 || t.localScale.y == 0) return false;
            CanvasGroup cg = t.GetComponent<CanvasGroup>();
            if (cg != null && cg.alpha == 0) return false;
        }
        return g.activeInHierarchy;
    }

    /// <summary>The active objects with their texts, and which can be clicked.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject g in Engine.AllObjects().Where(Shown))
        {
            Text text = g.GetComponent<Text>();
            InputField field = g.GetComponent<InputField>();
            bool clickable = Clickable(g) != null;
            if ((text == null || string.IsNullOrEmpty(text.text)) && field == null && !clickable) continue;
            int depth = 0;
            for (Transform t = g.transform.parent; t != null; t = t.parent) depth++;
            sb.Append(new string(' ', depth * 2)).Append(g.name);
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(": \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            if (field != null) sb.Append(" [input: \"").Append(field.text).Append("\"]");
            if (clickable) sb.Append(" [click]");
            sb.Append('\n');
        }
        return sb.ToString();
    }

    static Component Clickable(GameObject g)
    {
        Selectable s = g.GetComponent<Selectable>();
        if (s != null) return s.interactable && s.enabled ? s : null;
        return g.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.enabled && (m is IPointerClickHandler || m is IPointerDownHandler));
    }

    /// <summary>Types the text into the shown input field of that name, then leaves the field (its edit ends).</summary>
    public static bool Type(string name, string text)
    {
        InputField field = Engine.AllObjects().Where(Shown).Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.name == name);
        if (field == null || EventSystem.current == null) return false;
        field.text = text;
        field.onEndEdit.Invoke(text);
        return true;
    }

    /// <summary>Clicks the active object of that name as a tap would.</summary>
    public static bool Click(string name) { return Click(name, 1); }

    /// <summary>Clicks the nth (from 1, in the order of Screen) active object of that name as a tap would.</summary>
    public static bool Click(string name, int n)
    {
        Func<GameObject> find = () => Engine.AllObjects().Where(o => o.name == name && Shown(o) && Clickable(o) != null).ElementAtOrDefault(n - 1);
        GameObject g = EventSystem.current == null ? null : find();
        if (g == null) return false;
        // A tap there: the scripts' Update sees its release in the next frame, then the UI takes the click on what is there.
        Input.mousePosition = g.transform.position;
        Input.SetMouseButton(0, false);
        Engine.Step();
        if ((g = find()) == null) return true;
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        if (g.GetComponent<Button>() is Button b) b.onClick.Invoke();
        else if (g.GetComponent<Toggle>() is Toggle t) t.isOn = !t.isOn;
        foreach (var h in g.GetComponents<IPointerClickHandler>()) if (!(h is Button) && !(h is Toggle)) h.OnPointerClick(data);
        return true;
    }

    /// <summary>A finger pressed on the shown object of that name, moved by dx, dy and lifted, one frame each: the scripts'
    /// Update sees the press, the move and the release; the UI gives them to the nearest object, from that one up its
    /// parents, that takes them (a scroll view moves its content with the drag).</summary>
    public static bool Drag(string name, int dx, int dy)
    {
        GameObject g = EventSystem.current == null ? null : Engine.AllObjects().FirstOrDefault(o => o.name == name && Shown(o));
        GameObject pressed = Taker<IPointerDownHandler>(g), dragged = Taker<IDragHandler>(g);
        if (dragged == null) return false;
        var data = new PointerEventData(EventSystem.current) { position = g.transform.position };
        Input.mousePosition = data.position;
        Input.SetMouseButton(0, true);
        Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
        Engine.Step();
        data.delta = new Vector2(dx, dy);
        data.position += data.delta;
        Input.mousePosition = data.position;
        Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
        Send<IDragHandler>(dragged, h => h.OnDrag(data));
        Engine.Step();
        data.delta = Vector2.zero;
        Input.SetMouseButton(0, false);
        Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
        Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
        Engine.Step();
        return true;
    }

    static GameObject Taker<T>(GameObject g)
    {
        for (Transform t = g == null ? null : g.transform; t != null; t = t.parent) if (t.GetComponents<T>().Length > 0) return t.gameObject;
        return null;
    }

    // Input off (or the object gone) since the press: the UI sends nothing more, the finger still moves.
    static void Send<T>(GameObject g, Action<T> call)
    {
        if (g == null || EventSystem.current == null) return;
        foreach (T h in g.GetComponents<T>()) call(h);
    }
}
