/*
 * xUnit tests that each get their own table from Table.Build and drive it through frames, mouse
 * points and power bar calls. They check ball in hand, aiming and guide lines, the power bar, the
 * turn timer, the computer placing and shooting, pots, shot judging, sound and the string
 * resources. Helpers turn table units into screen points and run whole steps: place and aim, a
 * power bar pull, or frames until a shot is judged.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// the stand-in engine's scene and input are static: one test at a time, each on a fresh table
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// A field initialiser, and xUnit makes a new instance per test, so each test builds its own
    /// table.
    /// </summary>
    private readonly GhostBallController game = Table.Build();

    private GameController Game => game.gameController;

    private static GameObject BallNamed(string name) => GameObject.Find(name);

    // the mouse at a table point, then a frame
    private static void Mouse(float x, float z, bool pressed)
    {
        // Screen centre plus 50 pixels per table unit; e.g. (1, -2) gives (W/2 + 50, H/2 - 100).
        // The frame lets the game see the input.
        Input.SetMouse(Table.SCREEN_WIDTH / 2f + x * 50f, Table.SCREEN_HEIGHT / 2f + z * 50f, pressed);
        Engine.Frame(Table.FRAME);
    }

    // the human places the cue ball at (1, -2), then turns the cue from the right towards the target
    private void PlaceAndAim(float targetX, float targetZ)
    {
        // After the first frame the human holds the cue ball in hand.
        Engine.Frame(Table.FRAME);
        Mouse(1f, -2f, true);
        // Pressing and releasing at one free point drops the ball and starts aiming.
        Mouse(1f, -2f, false);
        // Pressed one unit right of the cue ball, then dragged with the button held, which turns
        // the cue.
        Mouse(2f, -2f, true);
        Mouse(targetX, targetZ, true);
        Mouse(targetX, targetZ, false);
    }

    private void PowerBar(float releaseY)
    {
        // Down, a single drag to releaseY at the bar's x, up, then a frame so the shot starts.
        game.OnPowerbarDown();
        Input.SetMouse(Table.POWER_BAR_X, releaseY, false);
        game.OnPowerBarDrag();
        game.OnPowerbarUp();
        Engine.Frame(Table.FRAME);
    }

    private void RunUntilJudged()
    {
        // There is no frame limit: the loop runs until JudgeShot leaves MODE_SHOOTING.
        while (Game.PlayingMode == GameController.MODE_SHOOTING)
        {
            Engine.Frame(Table.FRAME);
        }
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.0001f, $"expected {expected}, was {actual}");
    }

    private void Pot(string name, string pocket)
    {
        // Made dynamic, then set on the pocket's PocketManager; the frame lets the pot register.
        BallNamed(name).GetComponent<Rigidbody>().isKinematic = false;
        BallNamed(name).transform.position = GameObject.Find(pocket).GetComponentInChildren<PocketManager>().transform.position;
        Engine.Frame(Table.FRAME);
    }

    [Fact]
    public void NewGameStartsWithTheHumanBreakingFromHandAndTheTimerFullWithTheCuesExtraTime()
    {
        Engine.Frame(Table.FRAME);

        Assert.Equal(GameController.screenInGame, Game.screen);
        Assert.Equal(GameController.PLAYER_HUMAN, Game.PlayerPlaying);
        Assert.Equal(GameController.MODE_PLACING_CUE_BALL, Game.PlayingMode);
        Assert.Equal(35f, game.timerTime);
        // timeLeft has already lost the one frame run above.
        Assert.Equal(35f - Table.FRAME, game.timeLeft, 0.001);
    }

    [Fact]
    public void BallInHandFollowsTheMouseOnFreeTableOnlyAndReleasingStartsAiming()
    {
        Engine.Frame(Table.FRAME);
        Mouse(1f, -2f, true);
        // The ball rests at its radius height and the hand hangs 2 units above the same point.
        AssertNear(new Vector3(1f, Table.BALL_RADIUS, -2f), game.cueBall.transform.position);
        AssertNear(new Vector3(1f, 2f, -2f), GameObject.Find("Hand").transform.position);

        // refused on another ball and off the table, even when released there
        Mouse(0f, 3f, true);
        Mouse(3.5f, -2f, true);
        Mouse(3.5f, -2f, false);
        AssertNear(new Vector3(1f, Table.BALL_RADIUS, -2f), game.cueBall.transform.position);
        // A refused release does not start aiming.
        Assert.Equal(GameController.MODE_PLACING_CUE_BALL, Game.PlayingMode);

        Mouse(1f, -2f, true);
        Mouse(1f, -2f, false);
        // A release on free table starts aiming, frees the racked balls and shows the guide lines.
        Assert.Equal(GameController.MODE_AIMING, Game.PlayingMode);
        Assert.False(BallNamed("Ball1").GetComponent<Rigidbody>().isKinematic);
        Assert.True(game.lineRenderers.activeSelf);
    }

    [Fact]
    public void AimingTurnsTheCueAndDrawsTheGhostBallAndBothPaths()
    {
        // From (1, -2) towards (0, 3): the aim direction is (-1, 0, 5), checked below.
        PlaceAndAim(0f, 3f);

        Vector3 ball = BallNamed("Ball1").transform.position;
        Assert.Same(BallNamed("Ball1"), game.objectToHit);
        // The ghost ball touches Ball1: one diameter between centres.
        Assert.Equal(2f * Table.BALL_RADIUS, Vector3.Distance(game.collisionCenter, ball), 0.001);
        Assert.Equal(game.collisionCenter, game.cueBallLine.GetPosition(1));
        // The struck ball's path continues the line of centres.
        Assert.Equal(0f, Vector3.Angle(ball - game.collisionCenter, game.secondBallPath.GetPosition(1) - ball), 0.1);
        Assert.Equal(0f, Vector3.Angle(new Vector3(-1f, 0f, 5f), game.collisionCenter - game.cueBall.transform.position), 1);
        // The aim passes through Ball1's centre, a full hit, so the cue ball's path after contact
        // has almost no length.
        Assert.Equal(0f, game.collisionController.b1Path.magnitude, 0.05);
        Assert.Equal(game.guideLinesColor, game.cueBallLine.startColor);
        Assert.True(game.secondBallPathGO.activeSelf);
    }

    [Fact]
    public void AimedAtACushionTheCueBallsPathIsReflected()
    {
        // From (1, -2) towards (2, -8) the aim (1, 0, -6) meets the cushion at z = -6.
        PlaceAndAim(2f, -8f);

        Vector3 after = game.cueBallLineAfterCollision.GetPosition(1) - game.cueBallLineAfterCollision.GetPosition(0);
        Assert.Equal("TableCollider", game.objectToHit.tag);
        Assert.Equal(-6f + Table.BALL_RADIUS, game.collisionCenter.z, 0.001);
        // Reflection flips the z part: (1, 0, -6) leaves as (1, 0, 6).
        Assert.Equal(0f, Vector3.Angle(new Vector3(1f, 0f, 6f), after), 0.5);
        Assert.False(game.secondBallPathGO.activeSelf);
    }

    [Theory]
    [InlineData(false, "Ball8", true)]
    [InlineData(false, "Ball9", false)]
    [InlineData(true, "Ball9", true)]
    [InlineData(true, "Ball1", false)]
    public void GuideLinesTakeTheWrongBallColourOnABallThePlayerMayNotHitFirst(bool groupsSet, string target, bool wrong)
    {
        // Cases: before groups the black (Ball8) may not be hit first but Ball9 may; on FULL_BALLS
        // Ball9 is wrong and Ball1 is allowed.
        Game.IsBallTypesWereSet = groupsSet;
        Game.PlayerBallType = groupsSet ? GameController.FULL_BALLS : -1;
        // The target is put straight ahead of the placed cue ball so it is the one aimed at.
        BallNamed(target).transform.position = new Vector3(1f, Table.BALL_RADIUS, 1f);

        PlaceAndAim(1f, 1f);

        Assert.Same(BallNamed(target), game.objectToHit);
        Assert.Equal(wrong ? game.guideLinesColorWrongBall : game.guideLinesColor, game.secondBallPath.startColor);
    }

    [Fact]
    public void PowerBarPulledDownShootsTheCueBallAlongTheAimByTheCuesForce()
    {
        PlaceAndAim(2f, -2f);
        game.OnPowerbarDown();
        Input.SetMouse(Table.POWER_BAR_X, Table.POWER_BAR_TOP - 150f, false);
        game.OnPowerBarDrag();

        // half the bar: half of 5 + 5 / 10 * 1.5, the cue drawn back by four ball radii more
        Assert.Equal(2.875f, game.forceMagnitude, 0.001);
        // The aim runs along +x, from (1, -2) to (2, -2), so the drawn-back cue sits on the -x
        // side.
        Assert.Equal(-5f * Table.BALL_RADIUS, game.cue.transform.position.x - game.cueBall.transform.position.x, 0.001);

        game.OnPowerbarUp();
        Engine.Frame(Table.FRAME);

        Rigidbody cueBall = game.cueBall.GetComponent<Rigidbody>();
        Assert.Equal(GameController.MODE_SHOOTING, Game.PlayingMode);
        // One frame's drag, BALL_DRAG times FRAME, has come off the launch speed.
        Assert.Equal(2.875f * (1f - Table.BALL_DRAG * Table.FRAME), cueBall.velocity.x, 0.001);
        Assert.Equal(0f, cueBall.velocity.z, 0.001);
        Assert.False(game.cue.activeSelf);
        Assert.False(game.lineRenderers.activeSelf);
        Assert.Same(game.soundController.cueHitBall, game.soundController.soundSource.lastPlayed);
        Assert.Equal(0.7f, game.soundController.soundSource.volume);
        // After the shot the power bar is back at its top.
        Assert.Equal(Table.POWER_BAR_TOP, game.powerCue.transform.position.y);
    }

    [Fact]
    public void PowerBarReleasedAboveItsStartDoesNotShoot()
    {
        PlaceAndAim(2f, -2f);
        // Released above POWER_BAR_TOP, so nothing happens: still aiming, the cue ball at rest,
        // the cue shown.
        PowerBar(Table.POWER_BAR_TOP + 20f);

        Assert.Equal(GameController.MODE_AIMING, Game.PlayingMode);
        Assert.Equal(Vector3.zero, game.cueBall.GetComponent<Rigidbody>().velocity);
        Assert.True(game.cue.activeSelf);
    }

    [Fact]
    public void TurnTimerEmptiesFromTheMaxToTheMinColourThenTheComputerHasTheCueBallInHand()
    {
        Engine.Frame(Table.FRAME);
        // With the frame above, 8.75 s of 35 have gone, so the fill is 1 - 8.75 / 35 = 0.75.
        Table.Wait(8.75f - Table.FRAME);
        Assert.Equal(0.75f, game.timerImage.fillAmount, 0.001);
        Assert.Equal(0.5f, game.timerImage.color.r, 0.01);
        Assert.Equal(1f, game.timerImage.color.g, 0.01);

        // 26.25 s gone: the fill is 0.25 and the colour has moved towards red.
        Table.Wait(17.5f);
        Assert.Equal(0.25f, game.timerImage.fillAmount, 0.001);
        Assert.Equal(1f, game.timerImage.color.r, 0.01);
        Assert.Equal(0.5f, game.timerImage.color.g, 0.01);

        // 35.05 s in all passes the 35 s turn, so the turn goes to the computer and the timer is
        // full again.
        Table.Wait(8.8f);
        Assert.Equal(GameController.PLAYER_AI, Game.PlayerPlaying);
        Assert.Equal(1f, game.timerImage.fillAmount);
    }

    [Theory]
    [InlineData(false, new[] { GameController.FULL_BALLS, GameController.STRIPED_BALLS })]
    [InlineData(true, new[] { GameController.STRIPED_BALLS })]
    public void ComputerWithBallInHandPlacesTheCueBallForAStraightShotAtItsGroup(bool groupsSet, int[] ballTypes)
    {
        Engine.Frame(Table.FRAME);
        Game.IsBallTypesWereSet = groupsSet;
        // Groups set means only striped balls may be chosen; unset allows either group.
        Game.AIBallType = groupsSet ? GameController.STRIPED_BALLS : -1;
        Game.PlayerPlaying = GameController.PLAYER_AI;
        // The mode is still placing from Start; two frames let the computer place the ball and
        // start aiming.
        Engine.Frame(Table.FRAME);
        Engine.Frame(Table.FRAME);

        Vector3 cueBall = game.cueBall.transform.position;
        Vector3 ball = game.objectToHit.transform.position;
        Assert.Contains(game.objectToHit.GetComponent<Ball>().BallType, ballTypes);
        // Ghost ball two radii plus four more: the placed cue ball lies six radii from its target.
        Assert.Equal(6f * Table.BALL_RADIUS, Vector3.Distance(cueBall, ball), 0.001);
        // The cue ball, the target and some pocket lie on one line.
        Assert.Contains(game.aiController.pockets, pocket => Vector3.Angle(ball - cueBall, pocket.transform.position - ball) < 0.1f);
        Assert.False(game.IsOutOfTable(cueBall) || game.IsOnAnotherBall(cueBall));
        Assert.Equal(GameController.MODE_AIMING, Game.PlayingMode);
    }

    [Fact]
    public void ComputerNeverAimsAtAPottedBall()
    {
        Engine.Frame(Table.FRAME);
        GameObject straightest = game.aiController.GetGhostBall(game.ballManager.ballsWithoutBlack).BallOn;
        // Marking the straightest target as potted must make the computer choose another.
        straightest.GetComponent<Ball>().CheckIfMoving = false;
        Game.PlayerPlaying = GameController.PLAYER_AI;
        Game.PlayingMode = GameController.MODE_AIMING;
        Engine.Frame(Table.FRAME);

        Assert.NotNull(game.objectToHit);
        Assert.NotSame(straightest, game.objectToHit);
    }

    [Fact]
    public void ComputerTurnsTheCueToTheGhostBallThenShootsByTheGhostBallsDistanceToThePocket()
    {
        Engine.Frame(Table.FRAME);
        // Worked out before the computer moves, to compare with what it does.
        GhostBall shot = game.aiController.GetGhostBall(game.ballManager.ballsWithoutBlack);
        Game.PlayerPlaying = GameController.PLAYER_AI;
        Game.PlayingMode = GameController.MODE_AIMING;
        Table.Wait(0.8f);
        // After 0.8 s it is still aiming; the cue angle read here must differ from the angle when
        // the shot goes.
        float turning = game.cueDegree;
        Assert.Equal(GameController.MODE_AIMING, Game.PlayingMode);

        while (Game.PlayingMode == GameController.MODE_AIMING)
        {
            Engine.Frame(Table.FRAME);
        }

        // 5 + 10 / 10 * 1.5 for the computer's cue, by the distance against the table's width
        float force = 6.5f * System.Math.Min(1f, shot.GhostPocketDistance / 6f);
        Vector3 velocity = game.cueBall.GetComponent<Rigidbody>().velocity;
        Assert.NotEqual(turning, game.cueDegree);
        Assert.Equal(shot.Position, game.collisionCenter);
        Assert.Equal(force * (1f - Table.BALL_DRAG * Table.FRAME), velocity.magnitude, 0.001);
        Assert.Equal(0f, Vector3.Angle(shot.Position - game.cueBall.transform.position, velocity), 1);
    }

    [Fact]
    public void PottedBallsSetTheFlagsTheGroupsAndTheListsAndGoBehindTheWall()
    {
        Engine.Frame(Table.FRAME);
        // After the break, the first pot sets the groups: Ball9 makes the human striped.
        Game.IsAfterBreaking = true;
        Pot("Ball9", "PocketTopLeft");

        // the first pot after the break sets the groups and is a good one
        Assert.Equal(GameController.STRIPED_BALLS, Game.PlayerBallType);
        Assert.Equal(GameController.FULL_BALLS, Game.AIBallType);
        Assert.True(Game.IsBallTypesWereSet);
        Assert.True(Game.IsGoodBallPotted);
        Assert.False(Game.IsWrongBallPotted);
        Assert.False(BallNamed("Ball9").GetComponent<Ball>().CheckIfMoving);
        Assert.DoesNotContain(BallNamed("Ball9"), game.ballManager.stripedBalls);
        Assert.Contains(BallNamed("Ball9"), game.ballManager.pottedStripedBalls);

        // a later pot of the other group does not change them
        Pot("Ball1", "PocketMiddleLeft");
        Pot("Ball10", "PocketMiddleRight");
        Assert.Equal(GameController.STRIPED_BALLS, Game.PlayerBallType);
        Assert.True(Game.IsWrongBallPotted);
        Assert.Contains(BallNamed("Ball1"), game.ballManager.pottedFullBalls);
        Assert.Equal(1, game.propertiesManager.ballsPotted);

        Pot("CueBall", "PocketBottomLeft");
        Pot("Ball8", "PocketBottomLeft");
        Assert.True(Game.IsCueBallPotted);
        Assert.True(Game.IsBlackBallPotted);

        // 1.3 s later Ball9 sits at the PottedBalls point and Ball1 does not.
        Table.Wait(1.3f);
        Assert.Equal(GameObject.Find("PottedBalls").transform.position, BallNamed("Ball9").transform.position);
        Assert.NotEqual(GameObject.Find("PottedBalls").transform.position, BallNamed("Ball1").transform.position);
    }

    [Fact]
    public void BallHittingAPocketsJawIsSlowed()
    {
        Engine.Frame(Table.FRAME);
        Rigidbody ball = BallNamed("Ball1").GetComponent<Rigidbody>();
        ball.isKinematic = false;
        // Ball1 is set at a middle pocket's jaw, moving out towards it.
        ball.transform.position = new Vector3(-2.74f, Table.BALL_RADIUS, 0f);
        ball.velocity = new Vector3(-1f, 0f, 0f);
        Engine.Frame(Table.FRAME);

        // One frame keeps 0.99 of the speed, then drag takes its share.
        Assert.Equal(0.99f * (1f - Table.BALL_DRAG * Table.FRAME), -ball.velocity.x, 0.0001);
    }

    [Fact]
    public void WhenAllBallsStopTheBreakIsJudgedAndTheTurnPasses()
    {
        PlaceAndAim(0f, 3f);
        // Pulled 300 below the top, so a stronger shot than the half-bar test's 150.
        PowerBar(Table.POWER_BAR_TOP - 300f);
        RunUntilJudged();

        // Judging waits until no watched ball moves.
        Assert.All(game.ballManager.ballsOnTable.Append(game.cueBall), ball => Assert.False(ball.GetComponent<Ball>().CheckIfMoving && ball.GetComponent<Ball>().IsMoving));
        Assert.Equal(GameController.PLAYER_AI, Game.PlayerPlaying);
        Assert.True(Game.IsAfterBreaking);
        // Judging the break passes the turn and refills the timer.
        Assert.Equal(35f, game.timeLeft);
        Assert.True(game.cue.activeSelf);
    }

    /// <summary>
    /// Rows: human group, good, wrong, cue, black, group cleared, then the next player, mode and
    /// winner; the computer is always STRIPED_BALLS. E.g. the black with the human on BLACK_BALL
    /// wins, with a scratch loses, and while still on FULL_BALLS loses.
    /// </summary>
    [Theory]
    [InlineData(GameController.FULL_BALLS, true, false, false, false, false, GameController.PLAYER_HUMAN, GameController.MODE_AIMING, 0)]
    [InlineData(GameController.FULL_BALLS, false, false, false, false, false, GameController.PLAYER_AI, GameController.MODE_AIMING, 0)]
    [InlineData(GameController.FULL_BALLS, true, true, false, false, false, GameController.PLAYER_AI, GameController.MODE_AIMING, 0)]
    [InlineData(GameController.FULL_BALLS, true, false, true, false, false, GameController.PLAYER_AI, GameController.MODE_PLACING_CUE_BALL, 0)]
    [InlineData(GameController.FULL_BALLS, true, false, false, false, true, GameController.PLAYER_HUMAN, GameController.MODE_AIMING, 0)]
    [InlineData(GameController.BLACK_BALL, false, false, false, true, false, GameController.PLAYER_HUMAN, -1, GameController.PLAYER_HUMAN)]
    [InlineData(GameController.BLACK_BALL, false, false, true, true, false, GameController.PLAYER_HUMAN, -1, GameController.PLAYER_AI)]
    [InlineData(GameController.FULL_BALLS, false, false, false, true, false, GameController.PLAYER_HUMAN, -1, GameController.PLAYER_AI)]
    public void ShotIsJudgedByWhatWasPotted(int humanType, bool good, bool wrong, bool cue, bool black, bool groupCleared, int nextPlayer, int nextMode, int winner)
    {
        Engine.Frame(Table.FRAME);
        // SetBallTypes resets the pot flags, so they are set after it.
        Game.SetBallTypes(GameController.STRIPED_BALLS, humanType);
        Game.IsBallTypesWereSet = true;
        Game.IsGoodBallPotted = good;
        Game.IsWrongBallPotted = wrong;
        Game.IsCueBallPotted = cue;
        Game.IsBlackBallPotted = black;
        if (groupCleared)
        {
            // An empty full list makes judging move the human to BLACK_BALL.
            game.ballManager.fullBalls.Clear();
        }
        Game.PlayingMode = GameController.MODE_SHOOTING;
        // No ball moves, so this frame's Update judges the shot at once.
        Engine.Frame(Table.FRAME);

        Assert.Equal(nextPlayer, Game.PlayerPlaying);
        Assert.Equal(nextMode, Game.PlayingMode);
        Assert.Equal(winner, Game.Winner);
        Assert.Equal(groupCleared ? GameController.BLACK_BALL : humanType, Game.PlayerBallType);
        // A judged shot that ends no game leaves every pot flag cleared.
        Assert.False(winner == 0 && (Game.IsGoodBallPotted || Game.IsWrongBallPotted || Game.IsCueBallPotted));
    }

    [Fact]
    public void MusicStartsAndTogglesAndEffectsPlayAtTheAskedVolumeUnlessTurnedOff()
    {
        Engine.Frame(Table.FRAME);
        SoundController sound = game.soundController;
        // Music already plays after the first frame.
        Assert.True(sound.backgroundSource.isPlaying);
        Assert.Same(sound.bcMusic, sound.backgroundSource.lastPlayed);

        sound.TurnOnOffMusic();
        Assert.False(sound.backgroundSource.isPlaying);
        sound.TurnOnOffMusic();
        Assert.True(sound.backgroundSource.isPlaying);

        sound.TurnOnOffSounds();
        sound.PlaySound(SoundController.BALLHITBALL, 0.4f);
        // With sounds off, PlaySound plays nothing.
        Assert.Null(sound.soundSource.lastPlayed);
        sound.TurnOnOffSounds();
        sound.PlaySound(SoundController.BALLINHOLE, 0.4f);
        Assert.Same(sound.ballInHole, sound.soundSource.lastPlayed);
        // The effect plays at the volume asked for.
        Assert.Equal(0.4f, sound.soundSource.volume);
    }

    [Fact]
    public void StringResourcesReadEachStringsIdAndLanguages()
    {
        XMLLocalizedStringContainer strings;
        using (FileStream file = File.OpenRead(Path.Combine(System.AppContext.BaseDirectory, "stringresources.xml")))
        {
            strings = (XMLLocalizedStringContainer)new XmlSerializer(typeof(XMLLocalizedStringContainer)).Deserialize(file);
        }

        // Single throws unless exactly one node has the id; each node carries its id and one field
        // per language.
        XMLLocalizedStringNode youWin = strings.xmlLocalizedStringNodes.Single(node => node.id == "youwin");
        Assert.Equal("You win!", youWin.en);
        Assert.Equal("Vyhral si!", youWin.sk);
    }
}
