// Does Unity's part and no more: holds a scene's objects, calls the scripts' Awake, Start, Update and
// OnApplicationQuit, turns typed lines into input and prints what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class Host
{
    /// <summary>
    /// Top-level objects only: Find and Screen start from these, so an object added with a null
    /// parent lands here and any other object is reached through its parent.
    /// </summary>
    public readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Only scripts added through Script are in this list and get Awake, Start, Update and
    /// OnApplicationQuit, in the order they were added.
    /// </summary>
    public readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
    /// <summary>
    /// Screen prints each rider's position and rotation, so each needs an Animator on itself or
    /// below it.
    /// </summary>
    public readonly List<GameObject> riders = new List<GameObject>();
    public Camera camera;
    public GameObject turned;

    /// <summary>
    /// Time, Application and Screen are static, so each new host resets them first.
    /// </summary>
    public Host()
    {
        Time.time = 0;
        Time.timeScale = 1;
        Application.quitRequested = false;
        UnityEngine.Screen.fullScreen = false;
    }

    public GameObject Add(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent == null) roots.Add(go);
        else go.transform.parent = parent;
        return go;
    }

    public T Script<T>(GameObject go) where T : MonoBehaviour, new()
    {
        T script = go.AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    /// <summary>The first object of that name, shown or not.</summary>
    public GameObject Find(string name)
    {
        foreach (GameObject root in roots)
        {
            GameObject found = Find(root.transform, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Depth-first: the object itself, then each child subtree in order; the first match wins, so
    /// with two objects of one name the one met earlier in that walk is returned.
    /// </summary>
    static GameObject Find(Transform t, string name)
    {
        if (t.gameObject.name == name) return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = Find(t.GetChild(i), name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// True only when the object and every ancestor are active; one inactive parent hides the whole
    /// subtree.
    /// </summary>
    static bool Shown(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (!t.gameObject.activeSelf) return false;
        return true;
    }

    void Call(string method)
    {
        // Iterates over a copy, so a script added during this pass is not called until the next
        // pass and the list can change without breaking the loop.
        foreach (MonoBehaviour script in scripts.ToArray())
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Private methods count too; scripts without the method, disabled ones and ones on
            // hidden objects are skipped, checked anew on every call.
            if (m == null || !script.enabled || !Shown(script.gameObject)) continue;
            try
            {
                m.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside a script is printed and the remaining scripts still
                // run.
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public void Start()
    {
        // Every Awake runs before any Start.
        Call("Awake");
        Call("Start");
    }

    /// <summary>One frame: realDelta seconds have passed since the last one.</summary>
    public void Frame(float realDelta)
    {
        // A timeScale of 0 pauses the game: Time.time stops and tweens get 0. With timeScale 1 and
        // a 0.033 s frame, both advance by 0.033.
        Time.deltaTime = realDelta * Time.timeScale;
        Time.time += Time.deltaTime;
        Call("Update");
        // Tweens move after the scripts' Update, by the same scaled delta.
        Tween.UpdateAll(Time.deltaTime);
        // Cleared only after Update, so each typed release is seen by exactly one frame's Update.
        Input.keysUp.Clear();
        Input.mouseButtonsUp.Clear();
    }

    public void Quit()
    {
        Call("OnApplicationQuit");
    }

    /// <summary>esc, right or click NAME; false when the line is none of them.</summary>
    public bool Type(string line)
    {
        // Splits at the first space only, so "click Player Info" gives "click" and the name
        // "Player Info".
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        // Find and this search both include inactive objects, so a hidden button can still be
        // clicked.
        Button button = target != null ? target.GetComponentInChildren<Button>() : null;
        if (words[0] == "esc") Input.keysUp.Add(KeyCode.Escape);
        else if (words[0] == "right") Input.mouseButtonsUp.Add(1);
        else if (words[0] == "click" && button != null) button.onClick.Invoke();
        else
        {
            // Reached for an unknown word and for click without a name or without a button under
            // that name.
            Console.WriteLine("commands: esc, right, click NAME (of an object with a button)");
            return false;
        }
        return true;
    }

    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // For example "--- 12.3 s paused" when timeScale is 0.
        screen.AppendFormat("--- {0:0.0} s{1}\n", Time.time, Time.timeScale == 0 ? " paused" : "");
        foreach (GameObject root in roots) Print(root.transform, root.name, screen);
        // Names the object the camera sits under, so a set camera must have a parent by then.
        if (camera != null) screen.AppendFormat("camera on: {0}\n", camera.transform.parent.gameObject.name);
        foreach (GameObject rider in riders)
            screen.AppendFormat("{0} at {1} turned {2}, body {3}\n", rider.name, rider.transform.position,
                rider.transform.localRotation, rider.GetComponentInChildren<Animator>().transform.localRotation);
        if (turned != null) screen.AppendFormat("{0} rotation {1}\n", turned.name, turned.transform.localRotation);
        if (UnityEngine.Screen.fullScreen) screen.AppendFormat("full screen {0}x{1}\n", UnityEngine.Screen.width, UnityEngine.Screen.height);
        return screen.ToString();
    }

    /// <summary>
    /// Prints a subtree with slash-joined names as its path, skipping an inactive object and all
    /// below it; newlines are escaped to keep one line per entry.
    /// </summary>
    static void Print(Transform t, string path, StringBuilder screen)
    {
        if (!t.gameObject.activeSelf) return;
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled) screen.AppendFormat("{0}: {1}\n", path, text.text.Replace("\n", "\\n"));
        if (t.GetComponent<Button>() != null) screen.AppendFormat("{0} [button]\n", path);
        Image image = t.GetComponent<Image>();
        Outline outline = t.GetComponent<Outline>();
        if (image != null)
            screen.AppendFormat("{0} [image {1}] at {2} scale {3}{4}\n", path, image.sprite.name, ((RectTransform)t).anchoredPosition,
                t.localScale, outline != null && outline.enabled ? " outlined" : "");
        foreach (AudioSource audio in t.gameObject.GetComponents<AudioSource>())
            screen.AppendFormat("{0}: {1} {2}\n", path, audio.clip.name, audio.isPlaying ? "playing" : "not playing");
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path + "/" + t.GetChild(i).gameObject.name, screen);
    }

    /// <summary>cd src && dotnet run --project ../example -- Main [test] | Main1 | Main2</summary>
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Main";
        // "test" counts only after the scene name, as in "Main test".
        Host host = scene == "Main1" ? BuildMain1() : scene == "Main2" ? BuildMain2() : BuildMain(Array.IndexOf(args, "test") > 0);
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        bool inputEnded = false;
        // ReadLine blocks, so lines are read on a background thread that will not keep the process
        // alive and are queued for the frame loop.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) typed.Enqueue(line);
            inputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();
        host.Start();
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, printed = 0;
        // Ends after Application.Quit or once input has closed and every queued line is used, as
        // with piped input.
        while (!Application.quitRequested && !(inputEnded && typed.IsEmpty))
        {
            // About 30 frames a second; the stopwatch gives the real time between frames.
            Thread.Sleep(33);
            bool command = false;
            string line;
            while (typed.TryDequeue(out line)) command |= host.Type(line);
            double now = clock.Elapsed.TotalSeconds;
            host.Frame((float)(now - last));
            last = now;
            // Prints after a valid command, otherwise at most once a second.
            if (command || now - printed >= 1)
            {
                Console.Write(host.Screen());
                printed = now;
            }
        }
        host.Quit();
    }
}
