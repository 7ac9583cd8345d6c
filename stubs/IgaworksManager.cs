// Stand-in for the IGAWorks analytics SDK: prints each event as one line.
using System;

public static class IgaworksManager
{
    static void Print(string what, string name = null, string sub = null)
    {
        Console.WriteLine("[analytics] " + what + (string.IsNullOrEmpty(name) ? "" : " " + name) + (string.IsNullOrEmpty(sub) ? "" : " " + sub));
    }

    public static void Init() { Print("init"); }
    public static void StartSession() { Print("start session"); }
    public static void EndSession() { Print("end session"); }
    public static void FirstTimeExperience(string name, string sub) { Print("first time", name, sub); }
    public static void Retention(string name, string sub) { Print("retention", name, sub); }
}
