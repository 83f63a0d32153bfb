using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene afresh, with the game's statics as a new process has them, and
/// drives it with the mouse.
/// </summary>
static class Play
{
    static readonly Dictionary<FieldInfo, object> statics = typeof(Board).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    // A first run, with no saved prefs.
    public static Board Load()
    {
        File.Delete(PlayerPrefs.file);
        return Run();
    }

    public static Board Run()
    {
        foreach (KeyValuePair<FieldInfo, object> pair in statics)
            pair.Key.SetValue(null, pair.Value);
        Board.soundHash.Clear();
        Engine.Reset();
        Scene.Build();
        Engine.Frame();
        return Board.Instance;
    }

    // Picks a level on the intro and waits until the chain is full and the shooter loaded.
    public static Board Start(string level)
    {
        Board board = Load();
        Press(level);
        Wait(4.5f);
        return board;
    }

    public static void Wait(float seconds)
    {
        for (int i = (int)System.MathF.Round(seconds / Engine.FRAME); i > 0; i--)
            Engine.Frame();
    }

    public static void Click(Vector3 world)
    {
        Vector3 p = Board.Instance.cam.WorldToScreenPoint(world);
        Engine.SetMouse(p, true);
        Engine.Frame();
        Engine.SetMouse(p, false);
        Engine.Frame();
    }

    public static void Press(string button)
    {
        Click(Object.FindObjectsOfType<BoxCollider>().First(b => b.gameObject.name == button).transform.position);
    }

    // Sets the chain's colours from the front: the digits of pattern, then 0 and 1 in turn.
    public static void Colours(Board board, string pattern)
    {
        for (int i = 0; i < board.balls.Count; i++)
            board.balls[i].Type = i < pattern.Length ? pattern[i] - '0' : i % 2;
    }

    public static string[] Texts()
    {
        return Object.FindObjectsOfType<TextMesh>().Select(t => t.text).ToArray();
    }

    public static string[] Sounds()
    {
        return Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name).ToArray();
    }
}
