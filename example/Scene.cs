/*
 * AddComponent runs each script's Awake at once, so an Awake sees only fields set before it:
 * BannerManager wakes before objBlack is set, and Board before cam, lanes and shooter. Ball and
 * ScoreText are handed to Engine.Register as prefabs, which takes them out of the live list. The
 * clips are registered by name for the same Resources lookup. Positions are world units in the
 * camera's 10 by 6 view, and buttons are BoxColliders found by Physics.Raycast.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// The scene's objects as a scene file would hold them, built in code; the camera shows x from -5
/// to 5 and y from -3 to 3 on a screen of 1000 x 600 pixels.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // Ball must be registered before the Shooter is added, because Shooter's Awake loads
        // obj/Ball at that moment and would otherwise keep null.
        GameObject ballObj = new GameObject("Ball");
        Ball ball = ballObj.AddComponent<Ball>();
        ball.ballRenderer = ballObj.AddComponent<MeshRenderer>();
        ball.materials = Enumerable.Range(0, Ball.KIND).Select(i => new Material()).ToArray();
        Engine.Register("obj/Ball", ballObj);
        GameObject scoreTextObj = new GameObject("ScoreText");
        scoreTextObj.AddComponent<TextMesh>();
        scoreTextObj.AddComponent<ScoreText>();
        Engine.Register("obj/ScoreText", scoreTextObj);
        // click, Snare2 and combo1 to combo10, each 0.2 seconds long.
        foreach (string clip in new[] { "click", "Snare2" }.Concat(Enumerable.Range(1, 10).Select(i => "combo" + i)))
        {
            Engine.Register(clip, new AudioClip { name = clip, length = 0.2f });
        }

        Camera cam = Add("Camera", null, 0f, 0f).AddComponent<Camera>();
        // Rays start at the camera's z, so -10 puts every button, at z 0, ahead of them; Raycast
        // skips boxes behind the origin.
        cam.transform.localPosition = new Vector3(0f, 0f, -10f);

        GameObject boardObj = new GameObject("Board");
        BannerManager bannerManager = boardObj.AddComponent<BannerManager>();
        bannerManager.objBlack = Add("Black", boardObj, 0f, 0f);
        Board board = boardObj.AddComponent<Board>();
        board.cam = cam;
        board.bgSpr = Add("Background", boardObj, 0f, 0f).AddComponent<SpriteRenderer>();
        board.bgs = new[] { new Sprite { name = "bg1" }, new Sprite { name = "bg2" }, new Sprite { name = "bg3" } };
        // The NORMAL test expects only index 3, LevelNormal, to be enabled, so this order must
        // match how Board picks a label.
        board.levelRenderer = new[] { "LevelDemo", "LevelHard", "LevelEasy", "LevelNormal" }
            .Select(n => Add(n, boardObj, -4.5f, 2.85f).AddComponent<SpriteRenderer>()).ToArray();
        // Pairs of x, y in track order, made into segments by PathManager. This hard track has 11
        // points and is 47 units long, so tick 0.5 lies 23.5 units along, halfway down the fifth
        // segment, at (3.5, 1.0).
        board.lanes = Lanes(boardObj, 4.5f, -2.5f, 4.5f, 2.5f, -4.5f, 2.5f, -4.5f, 1.5f, 3.5f, 1.5f, 3.5f, 0.5f, -4.5f, 0.5f, -4.5f, -0.5f, 3.5f, -0.5f, 3.5f, -1.5f, -1.5f, -1.5f);
        board.lanesEasy = Lanes(boardObj, -4.5f, 2.5f, 4.5f, 2.5f, 4.5f, -2.5f, -4.5f, -2.5f, -4.5f, 1.5f, 3.5f, 1.5f);
        board.lanesNormal = Lanes(boardObj, -4.5f, -2.5f, 4.5f, -2.5f, 4.5f, 2.5f, -4.5f, 2.5f, -4.5f, -1.5f, 0.5f, -1.5f, 0.5f, 1.5f);
        board.lanesDemo = Lanes(boardObj, -4.5f, -2.5f, 4.5f, -2.5f, 4.5f, 2.5f, -4.5f, 2.5f, -4.5f, -1.5f, 3.5f, -1.5f, 3.5f, 1.5f);

        GameObject shooterObj = Add("Shooter", boardObj, 0f, 0f);
        board.shooter = shooterObj.AddComponent<Shooter>();
        board.shooter.objAngle = Add("Angle", shooterObj, 0f, 0f);
        GameObject scoreObj = Add("Score", boardObj, 0f, 2.85f);
        board.txtScore = scoreObj.AddComponent<TextMesh>();
        board.playObjs = new[] { shooterObj, scoreObj, Button("Restart", boardObj, 4.6f, 2.85f, 0.8f, 0.3f), Button("ButtonHome", boardObj, 3.6f, 2.85f, 0.8f, 0.3f) };

        IntroController intro = new GameObject("Intro").AddComponent<IntroController>();
        intro.cam = cam;
        intro.objIntro = Add("IntroPanel", intro.gameObject, 0f, 0f);
        Button("Easy", intro.objIntro, -3f, -1f, 2f, 0.8f);
        Button("Normal", intro.objIntro, 0f, -1f, 2f, 0.8f);
        Button("Hard", intro.objIntro, 3f, -1f, 2f, 0.8f);
        intro.txtBest = new[] { "BestEasy", "BestNormal", "BestHard" }
            .Select((n, i) => Add(n, intro.objIntro, i * 3f - 3f, -2f).AddComponent<TextMesh>()).ToArray();
    }

    static GameObject Add(string name, GameObject parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        // The parent setter keeps the world position, so the local position is set only after
        // parenting.
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static GameObject Button(string name, GameObject parent, float x, float y, float width, float height)
    {
        GameObject go = Add(name, parent, x, y);
        go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
        return go;
    }

    /// <summary>
    /// An odd count drops the last number, as Length / 2 rounds down.
    /// </summary>
    static Transform[] Lanes(GameObject board, params float[] xy)
    {
        return Enumerable.Range(0, xy.Length / 2).Select(i => Add("Lane", board, xy[i * 2], xy[i * 2 + 1]).transform).ToArray();
    }
}
