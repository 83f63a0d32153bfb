/*
 * Checks the game's rules by starting a fresh scene through Play, setting ball colours, calling
 * the Shooter and Ball hooks directly and then reading the board's balls, score, on-screen texts
 * and sounds. Each test begins with Play.Start or Play.Load, which restore the game's statics and
 * rebuild the scene, so state from one test is cleared before the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void HitWithoutAMatchInsertsThenMatchesOrPushes()
    {
        Board board = Play.Start("Normal");
        // With no pattern the chain alternates 0,1 from the front, so a 0 hitting ball 10 (a 0)
        // lands at index 11 beside one 0 only and makes no match.
        Play.Colours(board, "");
        int count = board.balls.Count;
        Shooter.onHit(board.balls[10], 0);
        Assert.Equal(count + 1, board.balls.Count);
        Assert.Equal(0, board.balls[11].Type);
        Assert.Equal(Board.BALL_GAP_CONST, board.balls[10].frontAheadTick);
        Assert.Equal(0f, board.balls[12].frontAheadTick);
        Assert.Equal(0, board.Score);

        // Balls 21 and 22 are 2, so a 2 hitting ball 20 makes three: count+1 plus the shot is
        // count+2, less three removed gives count-1.
        Play.Colours(board, "01010101010101010101022");
        Shooter.onHit(board.balls[20], 2);
        Assert.Equal(count - 1, board.balls.Count);
        Assert.Equal(6, board.Score);
        Assert.Contains("combo1", Play.Sounds());
    }

    [Fact]
    public void ContactMatchesOnlyWithItsColourOnBothSidesOrTwoAfterIt()
    {
        Board board = Play.Start("Normal");
        // Ball 5 has its 2s only before it and ball 15 has one 3 after it, so neither matches;
        // ball 22 has a 4 on both sides.
        Play.Colours(board, "010222010101010330101444");
        Ball.onCascade(board.balls[5]);
        Ball.onCascade(board.balls[15]);
        Assert.Equal(0, board.Score);
        Ball.onCascade(board.balls[22]);
        Assert.Equal(12, board.Score);
        Assert.Contains("콤보 +12", Play.Texts());
    }

    [Fact]
    public void MatchAtTheFrontRollsNothingBack()
    {
        Board board = Play.Start("Normal");
        // The shot and balls 0 and 1 make three 2s at the front, leaving ball 2 first with nothing
        // behind to roll back.
        Play.Colours(board, "220");
        Ball next = board.balls[2];
        Shooter.onHit(board.balls[0], 2);
        Assert.Same(next, board.balls[0]);
        Assert.False(Ball.holdon);
        float tick = next.tick;
        Play.Wait(0.1f);
        Assert.True(next.tick > tick);
    }

    [Fact]
    public void SingleBallRunsComeAtMostTwiceInARow()
    {
        Board board = Play.Start("Normal");
        Play.Wait(12f);
        List<Ball> balls = board.balls;
        int[] starts = Enumerable.Range(0, balls.Count).Where(i => i == 0 || balls[i].Type != balls[i - 1].Type).ToArray();
        // Each pair of run starts gives one run, so the last run is dropped; runs starting before
        // index 20 give "", length one gives "1", longer gives "2".
        string runs = string.Concat(starts.Skip(1).Zip(starts, (next, start) => start < 20 ? "" : next - start == 1 ? "1" : "2"));
        Assert.True(runs.Length > 6);
        Assert.DoesNotContain("111", runs);
    }

    [Fact]
    public void BestScoreIsKeptPerLevelAndOnlyRaised()
    {
        Play.Load();
        Board.SetBestScore(LEVEL_TYPE.EASY, 5);
        Board.SetBestScore(LEVEL_TYPE.NORMAL, 7);
        Board.SetBestScore(LEVEL_TYPE.HARD, 9);
        Board.SetBestScore(LEVEL_TYPE.DEMO, 11);
        Board.SetBestScore(LEVEL_TYPE.EASY, 3);
        LEVEL_TYPE[] levels = { LEVEL_TYPE.EASY, LEVEL_TYPE.NORMAL, LEVEL_TYPE.HARD, LEVEL_TYPE.DEMO };
        // DEMO reads 0 despite 11 being set, and EASY keeps 5 after the lower 3.
        Assert.Equal(new[] { 5, 7, 9, 0 }, levels.Select(Board.GetBestScore));
    }

    [Fact]
    public void RewindEndsExactlyItsLengthBackAndReversingThenWaits()
    {
        Play.Load();
        List<float> reached = new List<float>();
        Ball.onCascade = ball => reached.Add(ball.tick);
        Ball rewinding = Spawn();
        Ball waiting = Spawn();
        rewinding.SetCheckIfReach(0.05f);
        waiting.SetTryReverse(0.05f);
        Play.Wait(1f);
        // Both balls start at tick 0.5 and go 0.05 back to 0.45; only the rewinding ball calls
        // onCascade, once.
        Assert.Equal(0.45f, Assert.Single(reached), 4);
        Assert.Equal(0.45f, waiting.tick, 4);
    }

    static Ball Spawn()
    {
        Ball ball = ((GameObject)Object.Instantiate(Resources.Load("obj/Ball"))).GetComponent<Ball>();
        ball.Init(1, 0, 0.03f, 0.5f);
        return ball;
    }
}
