// The Unity player's part: sets the data and save folders, creates the boot object and runs frames
// (a fixed 1/30 s step), reading the player's commands from standard input, one a line.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

static class Program
{
    const float Step = 1f / 30f;

    static int Main()
    {
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        Application.persistentDataPath = Environment.GetEnvironmentVariable("KUPAO_SAVE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".kupao");
        Directory.CreateDirectory(Application.persistentDataPath);
        new GameObject("Framework").AddComponent<Framework>();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            try
            {
                switch (words[0])
                {
                    case "frames":
                        RunFrames(int.Parse(words[1]));
                        break;
                    case "click":
                        GameObject go = FindUI(words[1]);
                        if (go != null)
                        {
                            UICamera.Notify(go, "OnPress", true);
                            UICamera.Notify(go, "OnPress", false);
                            UICamera.Notify(go, "OnClick", null);
                        }
                        break;
                    case "type":
                        GameObject input = FindUI(words[1]);
                        if (input != null)
                            input.GetComponent<UIInput>().value = words.Length > 2 ? words[2] : "";
                        break;
                    case "key":
                        Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        break;
                    case "show":
                        Console.Write(Show(words.Length > 1 ? words[1] : null));
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
        }
        return 0;
    }

    static void RunFrames(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 1; i <= count && !Engine.QuitRequested; i++)
        {
            Engine.Frame(Step);
            int wait = (int)(i * Step * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0)
                Thread.Sleep(wait);
        }
    }

    // The open windows: the active children of the UI root's layers, and LoadingWindow under the root itself.
    static System.Collections.Generic.IEnumerable<Transform> Windows()
    {
        Transform gui = GameObject.Find("GUI").transform;
        for (int i = 0; i < gui.childCount; i++)
        {
            Transform child = gui.GetChild(i);
            if (child.GetComponents<LoadingWindow>().Length > 0)
                yield return child;
            else
                for (int j = 0; j < child.childCount; j++)
                    yield return child.GetChild(j);
        }
    }

    // PATH = the window's bundle name, then the path inside it; NAME#n is the n-th child named NAME (from 1).
    // Walks the children there are: Transform.Find would bring missing ones into being under a placeholder.
    static GameObject FindUI(string path)
    {
        string[] parts = path.Split('/');
        foreach (Transform window in Windows())
        {
            if (window.name != parts[0] || !window.gameObject.activeInHierarchy)
                continue;
            Transform target = window;
            for (int i = 1; i < parts.Length && target != null; i++)
                target = Child(target, parts[i]);
            if (target != null && target.gameObject.activeInHierarchy)
                return target.gameObject;
        }
        Console.WriteLine("not on screen: " + path);
        return null;
    }

    static Transform Child(Transform parent, string step)
    {
        string[] name = step.Split('#');
        int n = name.Length > 1 ? int.Parse(name[1]) : 1;
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).name == name[0] && --n == 0)
                return parent.GetChild(i);
        return null;
    }

    static string Show(string only)
    {
        StringBuilder text = new StringBuilder();
        foreach (Transform window in Windows())
            if (window.gameObject.activeInHierarchy && (only == null || window.name == only))
                Print(window, 0, text);
        return text.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeSelf)
            return;
        text.Append(' ', depth * 2).Append(t.name);
        // GetComponents: unlike GetComponent, it adds nothing under a placeholder
        foreach (UILabel label in t.GetComponents<UILabel>())
            if (!string.IsNullOrEmpty(label.text))
                text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
        foreach (UISprite sprite in t.GetComponents<UISprite>())
            if (!string.IsNullOrEmpty(sprite.spriteName))
                text.Append(" [").Append(sprite.spriteName).Append(']');
        text.Append('\n');
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), depth + 1, text);
    }
}
