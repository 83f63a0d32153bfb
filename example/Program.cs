/*
 * Each command becomes frames of the stub Engine, followed by a report. A click holds the mouse
 * down for one frame and releases it on the next at the same point, so scripts see a press and
 * then a release. A wait runs a whole number of frames. Show reads Board.Instance, its shooter and
 * the ad counters. It keeps the interstitial count between reports, so each report flags only an
 * interstitial shown since the one before.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Globalization;
using System.Linq;

/// <summary>
/// Does the engine's part: builds the scene, runs the frame loop and feeds the mouse from standard
/// input, one command a line: "click X Y" or "wait S". After each it prints what the screen shows.
/// </summary>
public static class Program
{
    /// <summary>
    /// Interstitial count at the last report; Show compares against it and then updates it.
    /// </summary>
    static int interstitialsShown;

    public static void Main()
    {
        // With the invariant culture, float.TryParse reads "1.5" with a dot, and Vector3 prints
        // with dots whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build();
        Engine.Frame();
        Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // X and Y are screen pixels: the camera maps (500, 300) to the world origin and 100
            // pixels to one unit, so (950, 300) is world (4.5, 0).
            if (words.Length == 3 && words[0] == "click" && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y))
            {
                Engine.SetMouse(new Vector3(x, y, 0f), true);
                Engine.Frame();
                Engine.SetMouse(new Vector3(x, y, 0f), false);
                Engine.Frame();
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
            {
                // "wait 0.5" runs round(0.5 / 0.02) = 25 frames; under 0.01 seconds rounds to
                // none, and a negative time runs none.
                for (int i = (int)MathF.Round(seconds / Engine.FRAME); i > 0; i--)
                    Engine.Frame();
            }
            else
            {
                Console.WriteLine("commands: click X Y | wait S");
                // Bad input skips Show, so only the usage line is printed.
                continue;
            }
            Show();
        }
    }

    static void Show()
    {
        Board board = Board.Instance;
        Console.WriteLine("texts: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.gameObject.name + ": " + t.text)));
        // The first enabled level renderer names the level on screen; First throws if none is
        // enabled.
        Console.WriteLine("screen: " + board.bgSpr.sprite.name + ", " + board.levelRenderer.First(r => r.enabled).gameObject.name);
        Console.WriteLine("chain (front to back): " + string.Join(" ", board.balls.Select(b => Initial(b) + b.transform.localPosition)));
        Shooter shooter = board.shooter;
        if (shooter.gameObject.activeInHierarchy && shooter.shot != null)
            Console.WriteLine("shooter: " + Initial(shooter.shot) + (shooter.onFire ? " flying at " + shooter.shot.transform.position : " loaded at " + shooter.transform.position));
        Console.WriteLine("cover: " + (BannerManager.Instance.objBlack.activeSelf ? "on" : "off") + ", banner: " + (BannerView.shown > 0 ? "on" : "off")
            + (InterstitialAd.shown > interstitialsShown ? ", an interstitial was shown" : ""));
        interstitialsShown = InterstitialAd.shown;
    }

    static string Initial(Ball ball)
    {
        // Type indexes "RGWBY", so 0 prints R and 4 prints Y; a Type outside 0 to 4 throws.
        return "RGWBY"[ball.Type].ToString();
    }
}
