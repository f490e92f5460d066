/*
 * Keeps this object above the cue ball, at a fixed height of 2, while the human is placing the cue
 * ball in hand.
 */
using UnityEngine;

public class HandScript : MonoBehaviour
{
    public GameObject cueBall;
    public GameController gameController;

    // Update is called once per frame
    void Update()
    {
        if (gameController.PlayerPlaying == GameController.PLAYER_HUMAN && gameController.PlayingMode == GameController.MODE_PLACING_CUE_BALL)
        {
            Vector3 temp = cueBall.transform.position;
            temp.y = 2f;
            transform.position = temp;
        }
    }
}
