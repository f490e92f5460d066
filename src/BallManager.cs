/*
 * Sorts the racked balls once, at Start, into lists by each Ball's BallType, and holds the lists
 * of potted balls.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallManager : MonoBehaviour
{
    //every ball but the cue ball
    public List<GameObject> ballsOnTable = new List<GameObject>();

    public List<GameObject> stripedBalls = new List<GameObject>();
    public List<GameObject> fullBalls = new List<GameObject>();
    public List<GameObject> blackBall = new List<GameObject>();
    /// <summary>
    /// Every ball whose type is not BLACK_BALL.
    /// </summary>
    public List<GameObject> ballsWithoutBlack = new List<GameObject>();

    public List<GameObject> pottedStripedBalls = new List<GameObject>();
    public List<GameObject> pottedFullBalls = new List<GameObject>();

    void Start()
    {
        // Runs once; a ball added to ballsOnTable later is not sorted.
        foreach (GameObject ball in ballsOnTable)
        {
            int ballType = ball.GetComponent<Ball>().BallType;
            if (ballType == GameController.STRIPED_BALLS)
            {
                stripedBalls.Add(ball);
            }
            else if (ballType == GameController.FULL_BALLS)
            {
                fullBalls.Add(ball);
            }
            else if (ballType == GameController.BLACK_BALL)
            {
                blackBall.Add(ball);
            }

            if (ballType != GameController.BLACK_BALL)
            {
                ballsWithoutBlack.Add(ball);
            }
        }
    }

    //the balls stay racked until the cue ball is placed
    public void SetBallsToDynamic()
    {
        foreach (GameObject ball in ballsOnTable)
        {
            // Without isKinematic each ball is moved by the physics simulation.
            ball.GetComponent<Rigidbody>().isKinematic = false;
        }
    }
}
