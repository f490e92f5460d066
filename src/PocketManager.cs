/*
 * Reacts to a ball entering a pocket trigger by setting flags on the shared GameController. The
 * flags say whether the cue ball, the black ball, the current player's own group or another group
 * was potted. After the break it also assigns the ball groups, counts the human's own pots through
 * PropertiesManager, and moves the ball from BallManager's on-table list to its potted list. Start
 * must run before any trigger, because it caches this pocket's parent name and the parking
 * position. A coroutine uses both later to stop the ball and move it behind the wall after a delay
 * chosen per pocket.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PocketManager : MonoBehaviour {

	
	/// <summary>
	/// Its position is read once in Start and becomes the spot behind the wall where every potted
	/// ball is parked.
	/// </summary>
	public GameObject pottedBallsPosition;
    public BallManager ballManager;
    public GameController gameController; 
    public PropertiesManager propertiesManager;

    /// <summary>
    /// Chooses the parking delay; a parent whose name is not one of the six pocket names starts no
    /// coroutine, so the ball stays where it fell.
    /// </summary>
    private string parentName;
    private Vector3 ballNewPosition;

    void Start()
    {
        // Requires this pocket object to have a parent.
        parentName = transform.parent.gameObject.name;
        ballNewPosition = pottedBallsPosition.transform.position;
    }


	void OnTriggerEnter(Collider collider)
	{
        // Objects without the Ball tag are ignored entirely.
        if (collider.tag == "Ball")
        {
            GameObject ball = collider.transform.gameObject;
            Ball ballClass = ball.GetComponent<Ball>();

            //is cue ball
            if (ballClass.BallType == GameController.CUE_BALL)
            {
                gameController.IsCueBallPotted = true;
            }

            //is black ball
            if (ballClass.BallType == GameController.BLACK_BALL)
            {
                gameController.IsBlackBallPotted = true;
            }

            //is not cue ball
            if (ballClass.BallType != GameController.CUE_BALL)
            {
                //whick player is playing            
                if (gameController.PlayerPlaying == GameController.PLAYER_AI)
                {
                    // Black balls also pass through here: with AIBallType set to STRIPED_BALLS, a
                    // striped ball sets IsGoodBallPotted, while a full or black ball sets
                    // IsWrongBallPotted.
                    if (gameController.AIBallType == ballClass.BallType)
                    {
                        gameController.IsGoodBallPotted = true;
                    }
                    else
                    {
                        gameController.IsWrongBallPotted = true;
                    }                    
                }
                else if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {
                    if (gameController.PlayerBallType == ballClass.BallType)
                    {
                        gameController.IsGoodBallPotted = true;
                    } else
                    {
                        gameController.IsWrongBallPotted = true;
                    }

                }
                // The cue ball keeps its CheckIfMoving flag; every other potted ball has it
                // cleared.
                ballClass.CheckIfMoving = false;
            }

            //which player is playing
            if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
            {
                //count potted balls only for player 
                if ( gameController.PlayerBallType == ballClass.BallType)
                {
                    // Only the human's pots of their own group are counted; AI pots never reach
                    // this counter.
                    propertiesManager.AddBallsPotted();
                }

            }

            // is after breaking
            if ( ballClass.BallType != GameController.CUE_BALL && 
                gameController.IsAfterBreaking && ballClass.BallType != GameController.BLACK_BALL)
            {
                //which player is playing
                if (gameController.PlayerPlaying == GameController.PLAYER_AI)
                {
                    //is AIplayer
                    gameController.SetBallTypes(ballClass.BallType, GetSecondBallType(ballClass.BallType));
                }
                else if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN)
                {
                    //is human player
                    gameController.SetBallTypes(GetSecondBallType(ballClass.BallType), ballClass.BallType);
                }

                // The potted type goes first when the AI pots and second when the human pots. For
                // example, a striped ball potted by the AI calls SetBallTypes(STRIPED, FULL), and
                // by the human calls SetBallTypes(FULL, STRIPED). This flag is set on every
                // qualifying pot while IsAfterBreaking holds.
                gameController.IsBallTypesWereSet = true;
            }

            //corutines for balls
            if (parentName == "PocketTopLeft")
            {
                // Delays range from 0.4 s for PocketTopRight to 2.5 s for PocketBottomRight. The
                // collider is passed so the coroutine zeroes and moves this same ball once the
                // wait ends.
                StartCoroutine(moveBallToBin(1.3f,collider));
            }
            else if (parentName == "PocketTopRight")
            {
                StartCoroutine(moveBallToBin(0.4f, collider));
            }
            else if (parentName == "PocketMiddleLeft")
            {
                StartCoroutine(moveBallToBin(1.9f, collider));
            }
            else if (parentName == "PocketMiddleRight")
            {
                StartCoroutine(moveBallToBin(1f, collider));
            }
            else if (parentName == "PocketBottomRight")
            {
                StartCoroutine(moveBallToBin(2.5f, collider));
            }
            else if (parentName == "PocketBottomLeft")
            {
                StartCoroutine(moveBallToBin(2.2f, collider));
            }



            // check if striped 
            if (ballClass.BallType == GameController.STRIPED_BALLS)
            {
                //if has balls on the table
                if (ballManager.stripedBalls.Count != 0)
                {
                    // The potted list is appended without a check, so a ball that triggers twice
                    // is added twice.
                    RemoveBallFromTable(ballManager.stripedBalls, ball);
                }
                ballManager.pottedStripedBalls.Add(ball);
            }

            //check if full
            if (ballClass.BallType == GameController.FULL_BALLS)
            {
                //if has balls on the table
                if (ballManager.fullBalls.Count != 0)
                {
                    RemoveBallFromTable(ballManager.fullBalls, ball);
                }
                ballManager.pottedFullBalls.Add(ball);
            }

        }
    }

    //gets second balltype from first
    private int GetSecondBallType(int firstBallType)
    {
        // Every input other than FULL_BALLS, including black or cue, maps to FULL_BALLS.
        if (firstBallType == GameController.FULL_BALLS)
        {
            return GameController.STRIPED_BALLS;
        }
        return GameController.FULL_BALLS;
    }


    //remove a ball from the table
    private void RemoveBallFromTable(List<GameObject> ballsOnTable, GameObject ball)
    {
        // List.Remove drops only the first match and does nothing if the ball is absent.
        ballsOnTable.Remove(ball);
    }


    //move ball behind the wall for esthethical resons
    IEnumerator moveBallToBin(float wait, Collider collider)
    {
        //wait for the ball to enter the pocket a little bit
        yield return new WaitForSeconds(wait);
        

        //make the coliderr ball still
        collider.GetComponent<Rigidbody>().velocity = Vector3.zero;

        //move it behinde the wall
        collider.transform.position = ballNewPosition;

    }


}
