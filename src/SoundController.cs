/*
 * Plays the table's sound effects and background music through two AudioSources, with separate
 * toggles for each. Music starts from Start. PlaySound picks an effect by matching its string key
 * against the four static names and plays nothing while soundsOff is set.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {

    public AudioClip ballHitBall, ballInHole, ballHitTable, cueHitBall, bcMusic;

    /// <summary>
    /// Keys accepted by PlaySound; matching is by string value, so any other key plays nothing.
    /// </summary>
    public static string BALLHITTABLE = "ballhittable";
    public static string BALLHITBALL = "ballhitball";
    public static string BALLINHOLE = "ballinhole";
    public static string CUEHITBALL = "cuehitball";

    public AudioSource backgroundSource, soundSource;

    public bool soundsOff;
    /// <summary>
    /// Start's PlayBackgroundMusic sets this to false once the music begins.
    /// </summary>
    public bool musicOff = true;

    void Start()
    {
        PlayBackgroundMusic();
    }

    public void TurnOnOffMusic()
    {
        if (musicOff)
        {
            // PlayOneShot plays the clip once without looping.
            backgroundSource.PlayOneShot(bcMusic);
            musicOff = false;
        }
        else
        {
            backgroundSource.Stop();
            musicOff = true;
        }

    }



    public void TurnOnOffSounds()
    {
        if (soundsOff)
        {
            soundsOff = false;
        }
        else
        {
            soundsOff = true;
        }
    }

    public void PlayBackgroundMusic()
    {
        // Tests isPlaying rather than musicOff, so it starts music whenever the source is silent.
        if (!backgroundSource.isPlaying)
        {

            backgroundSource.PlayOneShot(bcMusic);
            musicOff = false;
            print("music on");
        }
    }

    public void StopBackgroundMusic()
    {
        // Both checks are needed: it stops only music that is playing and was turned on here.
        if (backgroundSource.isPlaying && !musicOff)
        {
            backgroundSource.Stop();
            musicOff = true;
            print("music off");
        }

    }

    public void PlaySound(string sound, float volume)
    {
        if (!soundsOff)
        {
            // Volume is set on the shared effects source before the clip is chosen.
            soundSource.volume = volume;

            if (sound == BALLHITTABLE)
            {
                soundSource.PlayOneShot(ballHitTable);
            }
            else if (sound == BALLHITBALL)
            {
                soundSource.PlayOneShot(ballHitBall);
            }
            else if (sound == BALLINHOLE)
            {
                soundSource.PlayOneShot(ballInHole);
            }
            else if (sound == CUEHITBALL)
            {
                soundSource.PlayOneShot(cueHitBall);
            }

        }

    }

}
