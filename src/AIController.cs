/*
 * Picks the computer's shot by trying every pocket for every ball still in play and keeping the
 * lowest score. Both public methods share GetShot: for aiming the score is the cut angle from
 * where the cue ball lies, for ball in hand it is the ghost ball's distance to the pocket, and
 * only placements on free table count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{
    public GhostBallController ghostBallController;
    public GameObject[] pockets;

    //the straightest shot from where the cue ball lies
    public GhostBall GetGhostBall(List<GameObject> balls)
    {
        return GetShot(balls, false);
    }

    //the cue ball placed on the line of the nearest pot that has room for it
    public GhostBall GetCueBallPlacePosition(List<GameObject> balls)
    {
        return GetShot(balls, true);
    }

    private GhostBall GetShot(List<GameObject> balls, bool placing)
    {
        GameObject cueBall = ghostBallController.cueBall;
        float radius = cueBall.GetComponent<SphereCollider>().bounds.extents.x;
        GhostBall shot = new GhostBall();
        // Stays at MaxValue when nothing qualifies, and the returned GhostBall then has a null
        // BallOn.
        float bestScore = float.MaxValue;

        foreach (GameObject ball in balls)
        {
            //never a potted ball
            if (!ball.GetComponent<Ball>().CheckIfMoving)
            {
                continue;
            }
            foreach (GameObject pocket in pockets)
            {
                Vector3 toPocket = (pocket.transform.position - ball.transform.position).normalized;
                // One diameter back from the ball, away from the pocket: the cue ball's centre
                // that sends the ball straight at the pocket.
                Vector3 ghostPosition = ball.transform.position - toPocket * (2f * radius);
                // Four more radii back, so a placed cue ball lies six radii from the ball on the
                // same line.
                Vector3 placePosition = ghostPosition - toPocket * (4f * radius);
                // Aiming scores the cut angle, 0 for a dead straight shot; placing scores pocket
                // distance, since from the place position every pot is straight.
                float score = placing ? Vector3.Distance(ghostPosition, pocket.transform.position) : Vector3.Angle(ghostPosition - cueBall.transform.position, toPocket);

                // Strict less keeps the first of equal scores; when placing, a spot off the table
                // or on a ball rejects that pot.
                if (score < bestScore && (!placing || !ghostBallController.IsOutOfTable(placePosition) && !ghostBallController.IsOnAnotherBall(placePosition)))
                {
                    bestScore = score;
                    shot = new GhostBall { Position = ghostPosition, BallOn = ball, CuePlacePosition = placePosition, GhostPocketDistance = Vector3.Distance(ghostPosition, pocket.transform.position) };
                }
            }
        }
        return shot;
    }
}
