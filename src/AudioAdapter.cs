/*
 * Wraps one AudioSource and applies the player's saved music or sound settings to it. Awake finds
 * the source and sets its mute and volume from PlayerPrefs. The play, pause and stop methods
 * compute a fade step and run the fadeIn or fadeOut coroutine, which changes the volume every 0.1
 * s. With autoDestroy set, Update removes the object once the clip's length has passed in real
 * time.
 */
using UnityEngine;
using System.Collections;


public class AudioAdapter : MonoBehaviour {

	public AudioSource audioSrc;

	public bool isMusic = false;

    /// <summary>
    /// Fade lengths are in seconds. Each fade moves the volume once per 0.1 s, so the step is the
    /// volume range divided by the time times 10.
    /// </summary>
    public float fadeOutTime = 0.1f;

    public float fadeInTime = 0.1f;


	/// <summary>
	/// init replaces this with the source's own volume, so the inspector value stands only when no
	/// source is found.
	/// </summary>
	public float defaultVolume = 1.0f;

    public bool autoDestroy = false;

    float fadeOutStep;

    float fadeInStep;

    /// <summary>
    /// init sets this to realtimeSinceStartup plus the clip length. It stays 0 without a clip or
    /// source, so with autoDestroy the object is destroyed on the first Update.
    /// </summary>
    float destroyTime = 0f;

   


    void Awake()
    {
		init ();
    }

    void Start()
    {
    }

    void init()
    {
        // When the source is not set in the inspector it is looked up here first; the clip length,
        // default volume and player settings below are then applied to it.
        if (audioSrc == null)
        {
            audioSrc = GetComponent<AudioSource>();
            if (audioSrc == null)
            {
                audioSrc = GetComponentInChildren<AudioSource>();
                if (audioSrc == null)
                {
                    Debug.LogWarning("no audioSrc bind");
                }
            }
        }
        if (audioSrc != null)
        {
            
           

            if (audioSrc.clip != null)
            {
                this.destroyTime = Time.realtimeSinceStartup + audioSrc.clip.length;
            }

            defaultVolume = audioSrc.volume;



            if (isMusic)
            {
                // The source is muted unless the stored flag is exactly 1. A key that was never
                // saved reads as 0, so it mutes.
                audioSrc.mute =! (PlayerPrefs.GetInt(GameSetting.MUSIC_OPEN) == 1);
                if (!audioSrc.mute)
                {
                    audioSrc.volume = PlayerPrefs.GetFloat(GameSetting.MUSIC_PERCENT);
                }

            }
            else
            {
                 audioSrc.mute =! (PlayerPrefs.GetInt(GameSetting.SOUND_OPEN) == 1);
                 if (!audioSrc.mute)
                 {
                     audioSrc.volume = PlayerPrefs.GetFloat(GameSetting.SOUND_PERCENT);
                 }
            }
        }
    }






    /// <summary>
    /// Moves the volume toward defaultVolume times the music or sound percentage, one step every 0.1 s.
    /// </summary>
    IEnumerator fadeIn()
    {
        if (audioSrc == null)
        {
            yield return null;
        }

        // Uses the music percentage for music and the sound percentage for sound effects.
        float idealPercent = defaultVolume *  PlayerPrefs.GetFloat(isMusic ? GameSetting.MUSIC_PERCENT : GameSetting.SOUND_PERCENT);


        // The exact comparison ends the loop because MoveTowards returns the target once it is
        // within one step. Example: a target of 0.8 with fadeInTime 2 gives a step of 0.04, so 20
        // ticks or about 2 s.
        while (audioSrc.volume != idealPercent)
        {
            audioSrc.volume = Mathf.MoveTowards(audioSrc.volume, idealPercent, fadeInStep);

            yield return new WaitForSeconds(0.1f);
        }



    }

    IEnumerator fadeOut(bool isPuaseOrStop)
    {
        if (audioSrc == null)
            yield return null;


        while (audioSrc.volume > 0.0f)
        {
            audioSrc.volume = Mathf.MoveTowards(audioSrc.volume, 0.0f, fadeOutStep);

            // Example: volume 0.5 with fadeOutTime 1 gives a step of 0.05. About the tenth step
            // pauses or stops at once, with no final wait. The threshold also catches a tiny float
            // remainder.
            if (audioSrc.volume <= 0.001f)
            {
                if (isPuaseOrStop)
                {
                    audioSrc.Pause();
                }
                else
                {
                    audioSrc.Stop();
                }
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }

        }
    }


    public void playAudio(bool useFadeIn)
    {
        // Returns without playing while the matching on/off flag is 0, which includes when it was
        // never saved.
        if (isMusic && PlayerPrefs.GetInt(GameSetting.MUSIC_OPEN) == 0)
        {
            return;
        }
        else if (!isMusic && PlayerPrefs.GetInt(GameSetting.SOUND_OPEN) == 0)
        {
            return;
        }


        if (audioSrc != null)
        {
            // A fade-out still running from a pause or stop would silence the track again.
            StopAllCoroutines();
            if (useFadeIn)
            {
                audioSrc.volume = 0f;

                float idealPercent = defaultVolume *  PlayerPrefs.GetFloat(isMusic ? GameSetting.MUSIC_PERCENT : GameSetting.SOUND_PERCENT);

                // Example: defaultVolume 1 and percent 0.5 with fadeInTime 0.1 give a step of 0.5,
                // so the first tick already reaches the target.
                fadeInStep = idealPercent / (fadeInTime * 10f);

                if (audioSrc.isPlaying)
                {
                    StartCoroutine(fadeIn());
                }
                else
                {
                    audioSrc.Play();
                    StartCoroutine(fadeIn());
                }
           
                
            }
            else
            {
                audioSrc.Play();
            }
        }
       
    }

    public void pauseAudio(bool useFadeOut)
    {
        if (audioSrc != null)
        {
            if (useFadeOut)
            {
                
                // Taking the step from the current volume makes the fade last about fadeOutTime
                // from any starting level.
                fadeOutStep = audioSrc.volume / (fadeOutTime * 10f);
                 StartCoroutine(fadeOut(true));

            }
            else
            {
                audioSrc.Pause();
            }
        }
    }

    public void stopAudio(bool useFadeOut)
    {
        if (audioSrc != null)
        {
            if (useFadeOut)
            {
                fadeOutStep = audioSrc.volume / (fadeOutTime * 10f);
                StartCoroutine(fadeOut(false));
            }
            else
            {
                audioSrc.Stop();
            }
        }
    }

    // Update is called once per frame
    void Update()
	{
        if (autoDestroy)
        {
            if (Time.realtimeSinceStartup > destroyTime)
            {
                Destroy(gameObject);
            }
        }

    }
}
