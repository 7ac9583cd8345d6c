// The start: plays Unity's part from the console. It starts the server stand-in, builds the scenes, runs frames in real
// time and takes typed commands, one a line, as clicks and typing would be.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Last value printed per on-screen component. Print removes an entry when its object is
    /// hidden, so the same value prints again once it is shown.
    /// </summary>
    static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock time of the previous frame. It starts at 0, so the first frame's delta is the time
    /// since the clock started.
    /// </summary>
    static double last;

    public static void Main()
    {
        var server = new GameServer.Server();
        server.Start();
        Scenes.Register(server);
        SceneManager.LoadScene(0);

        // Console reads block, so a background thread feeds lines into this queue while the main
        // loop keeps running frames. IsBackground keeps that thread from holding the process open.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            // Marks the end of input, so the loop sees IsCompleted once the queue is drained and
            // stops.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        bool quit = false;
        Application.quitting += () => quit = true;
        // Lets the first scene run for half a second before any command is read.
        Frames(0.5f);
        while (!quit)
        {
            string line;
            // Waits at most 15 ms for a line; on a timeout one frame runs, so time keeps passing
            // while no input arrives.
            if (!lines.TryTake(out line, 15))
            {
                if (lines.IsCompleted)
                    break;
                Frames(0);
                continue;
            }
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (line == "quit")
                break;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // A method called through reflection throws TargetInvocationException around its
                // own exception, so the inner one is printed instead.
                Console.WriteLine("[error] " + (e is TargetInvocationException ? e.InnerException : e));
            }
            // A tenth of a second of frames after each command lets its effects show on screen
            // before the next line is read.
            Frames(0.1f);
        }
        server.Stop();
    }

    /// <summary>
    /// Runs frames in real time for the given seconds (at least one frame).
    /// </summary>
    static void Frames(float seconds)
    {
        double end = clock.Elapsed.TotalSeconds + seconds;
        // A do-while, so Frames(0) still runs exactly one frame.
        do
        {
            double now = clock.Elapsed.TotalSeconds;
            // The delta is real elapsed time, kept at no less than 1 ms so a frame never gets zero
            // or negative time.
            Host.Step((float)Math.Max(now - last, 0.001));
            last = now;
            PrintTexts();
            Thread.Sleep(15);
        } while (clock.Elapsed.TotalSeconds < end);
    }

    public static void Run(string line)
    {
        // At most two parts: the command word and the whole rest. For example, "wait 1.5" runs 1.5
        // seconds of frames.
        string[] words = line.Split(' ', 2);
        if (words[0] == "wait")
        {
            Frames(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        // The command word is Type.Member, e.g. "BuildingPanel.OnBtnBuilding 2".
        string[] name = words[0].Split('.');
        string rest = words.Length > 1 ? words[1] : string.Empty;
        // Matches by the type's short name. Active objects sort first, so a hidden copy is used
        // only when no active one exists.
        Component target = Host.FindAll<Component>().Where(c => c.GetType().Name == name[0])
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
        if (target == null)
            throw new ArgumentException("no " + name[0] + " in the scene");
        Type type = target.GetType();
        FieldInfo field = type.GetField(name[1]);
        // An InputField member takes the rest of the line as its text, spaces included, as typing
        // would.
        if (field != null && field.FieldType == typeof(InputField))
        {
            ((InputField)field.GetValue(target)).text = rest;
            return;
        }
        string[] args = rest.Length == 0 ? new string[0] : rest.Split(' ');
        // The first public instance method with that name and that many arguments is chosen.
        // Arguments are split on single spaces.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == name[1] && m.GetParameters().Length == args.Length);
        if (method == null)
            throw new ArgumentException("no " + name[1] + " with " + args.Length + " arguments on " + name[0]);
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[args.Length];
        // Enums parse by name and other types by Convert with the invariant culture, so "2"
        // becomes an int and "1.5" a float whatever the machine's locale.
        for (int i = 0; i < args.Length; i++)
            values[i] = ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, args[i])
                : Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
        method.Invoke(target, values);
    }

    /// <summary>
    /// Prints each active Text whose text, and each sprite renderer whose sprite, changed since the last print or was shown again.
    /// </summary>
    static void PrintTexts()
    {
        foreach (Text text in Host.FindAll<Text>())
            Print(text, text.text);
        foreach (SpriteRenderer sr in Host.FindAll<SpriteRenderer>())
            Print(sr, sr.sprite == null ? string.Empty : sr.sprite.name);
    }

    static void Print(Component c, string value)
    {
        string old;
        if (c == null)
            return;
        // A hidden one is forgotten, so shown again it prints again.
        if (!c.gameObject.activeInHierarchy)
            shown.Remove(c);
        else if (!shown.TryGetValue(c, out old) || old != value)
        {
            shown[c] = value;
            // An empty value is still recorded, so only a change to a non-empty value prints.
            if (!string.IsNullOrEmpty(value))
                Console.WriteLine("[screen] " + Scenes.PathOf(c.transform) + ": " + value);
        }
    }
}
