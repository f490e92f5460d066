/*
 * Splits a planned hit into the two balls' directions after contact.
 */
using UnityEngine;

public class CollisionController : MonoBehaviour
{
    public GhostBallController ghostBallController;

    public bool calculateCollision;
    public bool CheckBallHit;

    //cue ball's and hit ball's directions after the contact
    public Vector3 b1Path;
    public Vector3 b2Path;

    public void CalculatePath()
    {
        Vector3 ghostBall = ghostBallController.collisionCenter;
        // The struck ball leaves along the line of centres.
        b2Path = (ghostBallController.raycastHit.transform.position - ghostBall).normalized;

        Vector3 aim = (ghostBall - ghostBallController.cueBall.transform.position).normalized;
        // The aim minus its part along b2Path; not normalised, so a full hit gives zero length.
        b1Path = aim - Vector3.Dot(aim, b2Path) * b2Path;
    }
}
