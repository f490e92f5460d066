using UnityEngine;

public class PropertiesManager : MonoBehaviour
{
    //one entry a cue: extra seconds on the turn timer, force
    public float[] cueTime;
    public float[] cueForce;

    public int cueIndex;
    public int ballsPotted;

    public int GetCueIndex()
    {
        return cueIndex;
    }

    public void AddBallsPotted()
    {
        ballsPotted++;
    }
}
