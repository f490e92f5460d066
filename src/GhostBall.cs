using UnityEngine;

public class GhostBall
{
    //the cue ball's centre when it hits BallOn
    public Vector3 Position { get; set; }
    public GameObject BallOn { get; set; }
    public Vector3 CuePlacePosition { get; set; }
    public float GhostPocketDistance { get; set; }
}
