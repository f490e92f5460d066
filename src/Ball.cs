using UnityEngine;

public class Ball : MonoBehaviour
{
    public int BallType { get; set; }

    //watched until the ball is potted
    public bool CheckIfMoving { get; set; } = true;

    /// <summary>
    /// Any nonzero speed counts; there is no threshold.
    /// </summary>
    public bool IsMoving => GetComponent<Rigidbody>().velocity.magnitude > 0;
}
