/*
 * Checks each behaviour from outside: the game is driven through Play's helpers, and the asserts
 * read the board, intro, shooter and ad stubs directly. Several tests change static state, such as
 * Shooter.onHit, Ball.onCascade, InterstitialAd.failNextLoad, the ad counters and PlayerPrefs. For
 * that reason the ad tests compare against the counts read at their start rather than against
 * zero.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// One test for each job of the game, started from the example's scene.
/// </summary>
public class JobTests
{
    [Fact]
    public void IntroShowsBestScoresOverADemoChain()
    {
        Board board = Play.Load();
        IntroController intro = IntroController.Instance;
        Assert.True(intro.objIntro.activeSelf);
        Assert.All(intro.txtBest, t => Assert.Equal("0", t.text));
        Assert.All(board.playObjs, o => Assert.False(o.activeSelf));
        Play.Wait(2f);
        Assert.Equal(LEVEL_TYPE.DEMO, Board.level_type);
        Assert.Equal(board.lanesDemo[0].localPosition, Board.pathManager.GetPos(0f)[1]);
        Assert.NotEmpty(board.balls);
        // The demo runs with no shot loaded.
        Assert.Null(board.shooter.shot);
        // (0, 1) misses the level buttons, whose boxes span y -1.4 to -0.6, so both the intro and
        // the demo must stay.
        Play.Click(new Vector3(0f, 1f, 0f));
        Assert.True(intro.objIntro.activeSelf);
        Assert.True(board.demo);
    }

    [Fact]
    public void LevelButtonStartsThatLevel()
    {
        Board board = Play.Load();
        Play.Press("Normal");
        Assert.Equal(LEVEL_TYPE.NORMAL, Board.level_type);
        Assert.False(board.demo);
        Assert.False(IntroController.Instance.objIntro.activeSelf);
        Assert.All(board.playObjs, o => Assert.True(o.activeSelf));
        Assert.Contains("click", Play.Sounds());
        Assert.Same(board.bgs[1], board.bgSpr.sprite);
        Assert.Equal(new[] { false, false, false, true }, board.levelRenderer.Select(r => r.enabled));
        // NORMAL places the shooter at (2.31, 0.1), uses a gap of 0.017 along the track and starts
        // with an empty chain.
        Assert.Equal(new Vector3(2.31f, 0.1f, 0f), Shooter.shooterPos);
        Assert.Equal(0.017f, Board.BALL_GAP_CONST);
        Assert.Equal(board.lanesNormal[0].localPosition, Board.pathManager.GetPos(0f)[1]);
        Assert.Empty(board.balls);
    }

    [Fact]
    public void ChainFillsFastThenRollsAlongTheTrack()
    {
        Board board = Play.Load();
        Play.Press("Easy");
        Play.Wait(1.5f);
        // After 1.5 seconds, 3 to 7 balls are out and still no shot is loaded.
        Assert.InRange(board.balls.Count, 3, 7);
        Assert.Null(board.shooter.shot);
        Play.Wait(3f);
        // By 4.5 seconds the chain holds BALL_OCCUPY_COUNT balls or one more, the respawn rate is
        // back to NORMAL_RESPAWN and the shooter is loaded.
        Assert.InRange(board.balls.Count, Board.BALL_OCCUPY_COUNT, Board.BALL_OCCUPY_COUNT + 1);
        Assert.Equal(Board.NORMAL_RESPAWN, Board.BALL_RESPAWN);
        Assert.NotNull(board.shooter.shot);
        Assert.Equal(Shooter.shooterPos, board.shooter.transform.localPosition);
        Ball back = board.balls[board.balls.Count - 1];
        float tick = back.tick;
        Play.Wait(0.7f);
        // Once full, the back ball moves exactly one gap in 0.7 seconds, to three decimals, and
        // every ball sits where PathManager puts its tick; the back ball has also turned.
        Assert.Equal(tick + Board.BALL_GAP_CONST, back.tick, 3);
        Assert.All(board.balls, b => Assert.Equal(Board.pathManager.GetPos(b.tick)[1], b.transform.localPosition));
        Assert.NotEqual(Vector3.zero, back.transform.localEulerAngles);
    }

    [Fact]
    public void ShotFliesTowardThePointerAndHitsTheChain()
    {
        Board board = Play.Start("Normal");
        List<(Ball ball, int type)> hits = new List<(Ball, int)>();
        Shooter.onHit += (ball, type) => hits.Add((ball, type));
        Shooter shooter = board.shooter;
        int loaded = shooter.shot.Type;
        // From (2.31, 0.1), a click at (4.5, 0.1) aims along +x at angle 0; the shot covers the
        // 2.19 units at 0.3 per frame and meets a ball on the lane at x 4.5 within 0.3 seconds.
        Play.Click(new Vector3(4.5f, 0.1f, 0f));
        Assert.Equal(0f, shooter.objAngle.transform.localEulerAngles.z, 3);
        Assert.True(shooter.onFire);
        Play.Wait(0.3f);
        Assert.Equal(loaded, Assert.Single(hits).type);
        Assert.Equal(4.5f, hits[0].ball.transform.localPosition.x, 3);
        Assert.False(shooter.onFire);
        Assert.Equal(Vector3.zero, shooter.shot.transform.localPosition);

        // Aimed the other way, at angle 180, the shot passes range 12 after 0.8 seconds without a
        // hit and is reloaded.
        Play.Click(new Vector3(-4.5f, 0.1f, 0f));
        Assert.Equal(180f, shooter.objAngle.transform.localEulerAngles.z, 3);
        Play.Wait(1f);
        Assert.Single(hits);
        Assert.False(shooter.onFire);
    }

    [Fact]
    public void UnmatchedShotIsInsertedAndPushesTheBallsAhead()
    {
        Board board = Play.Start("Normal");
        Play.Colours(board, "");
        Ball hit = board.balls[10];
        Ball behind = board.balls[11];
        float[] before = board.balls.Take(12).Select(b => b.tick).ToArray();
        int count = board.balls.Count;
        // Calling onHit directly skips the flight.
        Shooter.onHit(hit, 2);
        Assert.Equal(count + 1, board.balls.Count);
        Assert.Same(hit, board.balls[10]);
        // The unmatched ball goes in behind the hit one, at index 11, taking its tick.
        Assert.Equal(2, board.balls[11].Type);
        Assert.Equal(hit.tick, board.balls[11].tick);
        Play.Wait(0.5f);
        // travel is how far the part behind moved; each ball ahead must have moved that much plus
        // one BALL_GAP_CONST, the room made for the new ball.
        float travel = behind.tick - before[11];
        for (int i = 0; i <= 10; i++)
            Assert.Equal(before[i] + travel + Board.BALL_GAP_CONST, board.balls[i].tick, 4);
    }

    [Fact]
    public void ThreeOfAColourVanishAndScore()
    {
        Board board = Play.Start("Normal");
        Play.Colours(board, "010101010222");
        int count = board.balls.Count;
        Shooter.onHit(board.balls[10], 2);
        Assert.Equal(count - 3, board.balls.Count);
        // Three balls go, the score becomes 6, and it shows as score text and a +6 popup, with
        // Snare2 and a new NORMAL best.
        Assert.Equal(6, board.Score);
        Assert.Contains("스코어 : 6", Play.Texts());
        Assert.Contains("+6", Play.Texts());
        Assert.Contains("Snare2", Play.Sounds());
        Assert.Equal(6, Board.GetBestScore(LEVEL_TYPE.NORMAL));
    }

    [Fact]
    public void GapClosesAndContactCascades()
    {
        Board board = Play.Start("Normal");
        Play.Colours(board, "01010101023322");
        List<string> seen = new List<string>();
        Ball.onCascade += ball => seen.Add(board.Score + " " + string.Join(",", Play.Texts().Concat(Play.Sounds())));
        Ball waiting = board.balls[15];
        Shooter.onHit(board.balls[10], 3);
        // While Ball.holdon is set, the ball behind the gap stays put and the front part rolls
        // back.
        Assert.True(Ball.holdon);
        float tick = waiting.tick;
        float front = board.balls[9].tick;
        Play.Wait(0.1f);
        Assert.Equal(tick, waiting.tick);
        Assert.True(board.balls[9].tick < front);
        Play.Wait(1.5f);
        // Two cascades follow: the first leaves the score at 14 with a +12 combo text and combo1.
        // Afterwards the gaps are even at BALL_GAP_CONST, to within 0.001.
        Assert.Equal(2, seen.Count);
        Assert.StartsWith("14 ", seen[0]);
        Assert.Contains("콤보 +12", seen[0]);
        Assert.Contains("combo1", seen[0]);
        Assert.Equal(14, board.Score);
        Assert.False(Ball.holdon);
        for (int i = 0; i < 20; i++)
            Assert.InRange(board.balls[i].tick - board.balls[i + 1].tick, Board.BALL_GAP_CONST - 0.001f, Board.BALL_GAP_CONST + 0.001f);
    }

    [Fact]
    public void BallAtTheEndEndsTheGame()
    {
        Board board = Play.Start("Easy");
        // At most 2000 frames, 40 seconds, for the front ball to reach tick 1 and stop the game.
        for (int i = 0; i < 2000 && !Board.stop; i++)
            Engine.Frame();
        Assert.True(board.balls[0].tick >= 1f);
        Assert.Contains("게임오버 : 0", Play.Texts());
        float tick = board.balls[1].tick;
        // After game over, a shot at two balls of its colour must change nothing: the chain stays
        // put and the game-over text remains.
        board.balls[4].Type = board.balls[5].Type = board.shooter.shot.Type;
        board.shooter.OnUp(board.balls[5].transform.position);
        Play.Wait(0.5f);
        Assert.Equal(tick, board.balls[1].tick);
        Assert.Contains("게임오버 : 0", Play.Texts());
    }

    [Fact]
    public void RestartBeginsTheSameLevelAgain()
    {
        Board board = Play.Start("Hard");
        Play.Colours(board, "010101010222");
        Shooter.onHit(board.balls[10], 2);
        Assert.True(Ball.holdon);
        Play.Press("Restart");
        Assert.Empty(board.balls);
        // Restart leaves no ball with a non-negative Seq. After 4.5 seconds the chain is full
        // again, plus exactly one ball with a negative Seq; Shooter.Reload inits its shot with -1.
        Assert.DoesNotContain(Object.FindObjectsOfType<Ball>(), b => b.Seq >= 0);
        Assert.Equal(LEVEL_TYPE.HARD, Board.level_type);
        Assert.Contains("스코어 : 0", Play.Texts());
        Play.Wait(4.5f);
        Assert.InRange(board.balls.Count, Board.BALL_OCCUPY_COUNT, Board.BALL_OCCUPY_COUNT + 1);
        Assert.Single(Object.FindObjectsOfType<Ball>(), b => b.Seq < 0);
    }

    [Fact]
    public void HomeGoesBackToTheIntro()
    {
        Board board = Play.Start("Easy");
        int shown = InterstitialAd.shown;
        Play.Press("ButtonHome");
        Assert.True(IntroController.Instance.objIntro.activeSelf);
        Assert.Equal(LEVEL_TYPE.DEMO, Board.level_type);
        Assert.All(board.playObjs, o => Assert.False(o.activeSelf));
        // Going home shows one interstitial.
        Assert.Equal(shown + 1, InterstitialAd.shown);
        Play.Wait(2f);
        Assert.NotEmpty(board.balls);
    }

    [Fact]
    public void AdsLoadOnTheFirstAndEveryThirdReset()
    {
        int banners = BannerView.shown;
        int shown = InterstitialAd.shown;
        Play.Load();
        Assert.Equal(banners + 1, BannerView.shown);
        Assert.Equal(shown + 1, InterstitialAd.shown);
        Play.Press("Normal");
        Play.Press("Restart");
        Assert.Equal(shown + 2, InterstitialAd.shown);
        Play.Press("Restart");
        Play.Press("Restart");
        // failNextLoad spoils the next LoadAd, so this Restart must show no new interstitial,
        // leave the black cover off and leave nothing loading, while the banner has still shown
        // only once.
        InterstitialAd.failNextLoad = true;
        Play.Press("Restart");
        Assert.Equal(shown + 2, InterstitialAd.shown);
        Assert.False(BannerManager.Instance.objBlack.activeSelf);
        Assert.False(BannerManager.onInterstitialLoading);
        Assert.Equal(banners + 1, BannerView.shown);
    }

    [Fact]
    public void SoundPlaysOnceUntilHalfItsLengthUnlessMuted()
    {
        Play.Load();
        // Snare2 is registered as 0.2 seconds long, so a repeat within 0.1 seconds is dropped. It
        // plays again 0.12 seconds later but not 0.02 seconds after that, and an unregistered name
        // or the mute pref gives silence.
        Board.PlayAtFile("Snare2");
        Board.PlayAtFile("Snare2");
        Assert.Single(Play.Sounds());
        Play.Wait(0.12f);
        Board.PlayAtFile("Snare2");
        Assert.Equal(2, Play.Sounds().Length);
        Play.Wait(0.02f);
        Board.PlayAtFile("Snare2");
        Assert.Equal(2, Play.Sounds().Length);
        Play.Wait(0.3f);
        Board.PlayAtFile("missing");
        Assert.Empty(Play.Sounds());
        PlayerPrefs.SetInt("mute", 1);
        Board.PlayAtFile("click");
        Assert.Empty(Play.Sounds());
    }

    [Fact]
    public void BestScoresOutlastTheRun()
    {
        Play.Load();
        Board.SetBestScore(LEVEL_TYPE.HARD, 42);
        // Engine.Reset drops the loaded prefs, so a value that returns after a new run has to come
        // from the PlayerPrefs file.
        Play.Run();
        Assert.Equal("42", IntroController.Instance.txtBest[2].text);
    }
}
