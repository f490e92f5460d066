/*
 * Holds the rules and turn state: who plays, the playing mode, each side's group and the flags set
 * while a shot runs. Start gives the human the break with ball in hand. In MODE_SHOOTING, Update
 * waits until the cue ball and every ball still watched have stopped, then JudgeShot decides a
 * winner or the next player and mode, clears the shot flags and calls
 * ghostBallController.InitGame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    public const int screenInGame = 1;

    public const int PLAYER_HUMAN = 1;
    public const int PLAYER_AI = 2;

    public const int MODE_AIMING = 1;
    public const int MODE_PLACING_CUE_BALL = 2;
    public const int MODE_SHOOTING = 3;

    /// <summary>
    /// Ball types; the -1 no-group default sits just below CUE_BALL.
    /// </summary>
    public const int CUE_BALL = 0;
    public const int FULL_BALLS = 1;
    public const int STRIPED_BALLS = 2;
    public const int BLACK_BALL = 3;

    public GhostBallController ghostBallController;
    public BallManager ballManager;
    public int player2CueIndex;
    public int screen;

    // -1 while no game runs
    public int PlayingMode { get; set; } = -1;
    public int PlayerPlaying { get; set; }

    // no ball type before the groups are set
    public int PlayerBallType { get; set; } = -1;
    public int AIBallType { get; set; } = -1;
    public bool IsBallTypesWereSet { get; set; }
    public bool IsAfterBreaking { get; set; }

    public bool IsCueBallPotted { get; set; }
    public bool IsBlackBallPotted { get; set; }
    public bool IsGoodBallPotted { get; set; }
    public bool IsWrongBallPotted { get; set; }

    // the player who won, once the game is over
    public int Winner { get; private set; }

    void Start()
    {
        screen = screenInGame;

        //the human breaks with the cue ball in hand
        PlayerPlaying = PLAYER_HUMAN;
        PlayingMode = MODE_PLACING_CUE_BALL;
        ghostBallController.InitGame();
    }

    void Update()
    {
        // Only a running shot is judged, and any ball still moving defers judging to a later
        // frame.
        if (PlayingMode != MODE_SHOOTING || IsMoving(ghostBallController.cueBall))
        {
            return;
        }
        foreach (GameObject ball in ballManager.ballsOnTable)
        {
            if (IsMoving(ball))
            {
                return;
            }
        }
        JudgeShot();
    }

    //the pot that sets the groups is a good one
    public void SetBallTypes(int aiBallType, int playerBallType)
    {
        AIBallType = aiBallType;
        PlayerBallType = playerBallType;
        // The pot that sets the groups counts as good, cancels a wrong pot and ends the
        // after-break state.
        IsGoodBallPotted = true;
        IsWrongBallPotted = false;
        IsAfterBreaking = false;
    }

    private bool IsMoving(GameObject ball)
    {
        Ball ballClass = ball.GetComponent<Ball>();
        // A potted ball counts as stopped whatever its velocity.
        return ballClass.CheckIfMoving && ballClass.IsMoving;
    }

    //all balls stopped: who plays next
    private void JudgeShot()
    {
        int otherPlayer = PlayerPlaying == PLAYER_HUMAN ? PLAYER_AI : PLAYER_HUMAN;
        int shooterBallType = PlayerPlaying == PLAYER_HUMAN ? PlayerBallType : AIBallType;

        if (IsBlackBallPotted)
        {
            PlayingMode = -1;
            // The shooter wins only when already on the black (group cleared) and the cue ball
            // stayed up; e.g. a human on FULL_BALLS potting the black loses.
            Winner = shooterBallType == BLACK_BALL && !IsCueBallPotted ? PlayerPlaying : otherPlayer;
            // Returning here leaves the shot flags set and skips InitGame.
            return;
        }

        if (IsBallTypesWereSet)
        {
            // A cleared group turns into BLACK_BALL before the turn is decided.
            PlayerBallType = GetBallTypeLeft(PlayerBallType);
            AIBallType = GetBallTypeLeft(AIBallType);
        }
        else
        {
            // With no groups yet the shot counts as the break; SetBallTypes clears this again.
            IsAfterBreaking = true;
        }

        if (IsCueBallPotted)
        {
            // A potted cue ball gives the opponent ball in hand, whatever else went down.
            PlayerPlaying = otherPlayer;
            PlayingMode = MODE_PLACING_CUE_BALL;
        }
        else
        {
            // The shooter keeps the table only with a good pot and no wrong one.
            if (!IsGoodBallPotted || IsWrongBallPotted)
            {
                PlayerPlaying = otherPlayer;
            }
            PlayingMode = MODE_AIMING;
        }

        // Reset before InitGame so the next shot starts with no pots recorded.
        IsCueBallPotted = false;
        IsGoodBallPotted = false;
        IsWrongBallPotted = false;
        ghostBallController.InitGame();
    }

    //a cleared group plays the black
    private int GetBallTypeLeft(int ballType)
    {
        // FULL_BALLS checks the full list, any other type the striped list; e.g. STRIPED_BALLS
        // with stripedBalls empty returns BLACK_BALL.
        List<GameObject> ballsLeft = ballType == FULL_BALLS ? ballManager.fullBalls : ballManager.stripedBalls;
        if (ballType != BLACK_BALL && ballsLeft.Count == 0)
        {
            return BLACK_BALL;
        }
        return ballType;
    }
}
