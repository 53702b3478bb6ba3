/*
 * Plays the game's music and sound effects through several dedicated AudioSources, gated by a
 * sound setting persisted in PlayerPrefs. Looping sources start through FadeIn coroutines and stop
 * through FadeOut coroutines. The handles for the music and waterfall fades are kept so that a new
 * request can cancel one still running. Music starts late: LoadMusic waits, loads the menu track
 * asynchronously and then plays it. A SceneController unload event fades the water loops out when
 * the level scene closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
	public AudioSource EfxSource; 
	public AudioSource MusicSource; 
    public AudioSource AqueductsSource;
    public AudioSource WaterStreamSource;
    public AudioSource WaterFallSource;
    public AudioSource WaterMillSource;
    public AudioSource OtherSource;
	/// <summary>
	/// Set by the first instance to wake; any later copy destroys its whole GameObject.
	/// </summary>
	public static SoundManager Instance = null; 				

    /// <summary>
    /// Stored under the "sound" key, and a missing key counts as on; the setter is private, so only
    /// SoundOnOff changes it.
    /// </summary>
    public bool soundOn
    {
        get
        {
            return PlayerPrefs.GetInt("sound", 1) == 1;
        }

        private set
        {
            if (value)
            {
                PlayerPrefs.SetInt("sound", 1);
            }
            else
            {
                PlayerPrefs.SetInt("sound", 0);
            }
        }
    }    
    
	public float lowPitchRange = .95f;				
	public float highPitchRange = 1.05f;			

	public AudioClip[] AqueductTapClips;
    public AudioClip AqFinishRotateSound;
    public AudioClip[] StarClips;
    public AudioClip WaterStreamClip;
    public AudioClip WaterFallClip;
    public AudioClip WaterMillClip;
    public AudioClip WinGameClip;
    public AudioClip WindShrtClip;
    public AudioClip GameMusic;
    public AudioClip MenuMusic;

    private Coroutine fadeCoroutine;
    private Coroutine musicCoroutine;


    void Awake()
	{
		if (Instance == null)
			Instance = this;
		else if (Instance != this)
			Destroy(gameObject); 
	}

    void Start()
    {
        SceneController.Instance.AfterSceneLoad += OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload += OnBeforeSceneUnload;

        StartCoroutine(LoadMusic());
    }

    /// <summary>
    /// Toggles sound and returns the new state. Turning it off fades every looping source out;
    /// turning it on only restarts the menu music, leaving the water loops for later PlaySound
    /// calls.
    /// </summary>
    public bool SoundOnOff()
    {
        if (soundOn)
        {
            StopEfxAudioSources();
            StartCoroutine(FadeOut(WaterFallSource, 5));
            StartCoroutine(FadeOut(EfxSource, 5));
            // Kept as the music fade, so turning sound back on stops it before the music fades in.
            musicCoroutine = StartCoroutine(FadeOut(MusicSource, 5));
            StartCoroutine(FadeOut(AqueductsSource, 5));
            soundOn = false;
        }
        else
        {
            soundOn = true;
            PlaySound(AudioClipEnum.MenuMusic);
        }

        return soundOn;
    }

    /// <summary>
    /// Leaving the level scene fades out the water loops; leaving the menu changes nothing, so
    /// music keeps playing.
    /// </summary>
    private void OnBeforeSceneUnload(string obj)
    {
        switch (obj)
        {
                case "LevelScene":
                    StopEfxAudioSources();
                    break;
                case "Menu":
                    break;
        }
    }

    private void OnDisable()
    {
        SceneController.Instance.AfterSceneLoad -= OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload -= OnBeforeSceneUnload;
    }

    private IEnumerator LoadMusic()
    {
        // Load music with delay to increase menu load speed
        yield return new WaitForSeconds(10f);
        // Polled each frame until loading finishes; if the asset is missing or is not an
        // AudioClip, the as cast leaves MenuMusic null.
        ResourceRequest request = Resources.LoadAsync("Music/main", typeof(AudioClip));
        while (!request.isDone)
        {
            yield return null;
        }
        MenuMusic = request.asset as AudioClip;
        // Plays nothing if sound is off by the time loading ends.
        PlaySound(AudioClipEnum.MenuMusic);
    }

    private void OnAfterSceneLoad(string name)
    {
       
    }

    public void PlaySound(AudioClipEnum clipEnum)
    {
        // Every request, music included, is ignored while the stored setting is off.
        if (!soundOn)
        {
            return;
        }

        switch (clipEnum)
        {
            case AudioClipEnum.AqueductTap:
                RandomizeSfx(AqueductTapClips);
                break;
            case AudioClipEnum.AqFinishRotate:
                // No clip is played for this value.
                break;
            
            case AudioClipEnum.WaterFallIn:
                // A WaterFallOut fade may still be lowering the volume; stopping it keeps it from
                // fighting the fade-in, which restarts at 0 and reaches 0.3 in about 1.5 seconds
                // at speed 5.
                if (WaterFallSource.volume < 1f && WaterFallSource.isPlaying && fadeCoroutine != null)
                {
                    StopCoroutine(fadeCoroutine);
                }
                PlayClipAndFade(WaterFallClip, AudioFade.FadeIn, WaterFallSource, true, 0.3f, 5f);
                break;
            case AudioClipEnum.WaterFallOut:
                fadeCoroutine = StartCoroutine(FadeOut(WaterFallSource, 1f));
                break;
            case AudioClipEnum.WaterMill:
                PlayClipAndFade(WaterMillClip, AudioFade.FadeIn, WaterMillSource, true, 0.1f, 10f);
                break;
            case AudioClipEnum.WaterStreamIn:
                PlayClipAndFade(WaterStreamClip, AudioFade.FadeIn, WaterStreamSource, true, 0.1f, 10f);
                break;
            
            case AudioClipEnum.GameMusic:
                // Stopping the stored music coroutine, whether a fade-in or the fade-out from
                // SoundOnOff, leaves one coroutine driving MusicSource.volume.
                if (musicCoroutine != null)
                {
                    StopCoroutine(musicCoroutine);
                }
                musicCoroutine = PlayClipAndFade(GameMusic, AudioFade.FadeIn, MusicSource, true, 0.3f, 10f);
                break;
            case AudioClipEnum.MenuMusic:
                if (musicCoroutine != null)
                {
                    StopCoroutine(musicCoroutine);
                }
                musicCoroutine = PlayClipAndFade(MenuMusic, AudioFade.FadeIn, MusicSource, true, 0.2f, 10f);
                break;
            
            case AudioClipEnum.CloudsIn:
                // The volume is set on the shared source, so it also scales anything else still
                // playing through OtherSource.
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WindShrtClip);
                break;
            case AudioClipEnum.WinGame:
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WinGameClip);
                break;
            
            case AudioClipEnum.FirstStar:
                // Only the first star sets the volume; the second and third reuse whatever
                // EfxSource holds, such as 0.3 after RandomizeSfx. StarClips needs at least three
                // entries.
                EfxSource.volume = 0.6f;
                EfxSource.PlayOneShot(StarClips[0]);
                break;
            case AudioClipEnum.SecondStar:
                EfxSource.PlayOneShot(StarClips[1]);
                break;
            case AudioClipEnum.ThirdStar:
                EfxSource.PlayOneShot(StarClips[2]);
                break;
        }
    }
    
    /// <summary>
    /// At speed 10 a source at full volume takes ten seconds to go silent; a mill at 0.1 takes
    /// about one second.
    /// </summary>
    public void StopEfxAudioSources()
    {
         StartCoroutine(FadeOut(WaterStreamSource, 10));
         StartCoroutine(FadeOut(WaterMillSource, 10));
        StartCoroutine(FadeOut(WaterFallSource, 10));
    }

    /// <summary>
    /// Returns the started coroutine so callers can stop it later; any other fade state starts
    /// nothing and returns null.
    /// </summary>
    private Coroutine PlayClipAndFade(AudioClip clip, AudioFade fadeState, AudioSource source, bool loop,
        float maxVolume, float fadeSpeed)
    {
        Coroutine coroutine = null;

        switch (fadeState)
        {
            case AudioFade.FadeIn:
                coroutine = StartCoroutine(FadeIn(clip, source, loop, maxVolume, fadeSpeed));
                break;
            case AudioFade.FadeOut:
                coroutine = StartCoroutine(FadeOut(source, fadeSpeed));
                break;
            default:
                break;
        }

        return coroutine;
    }

    /// <summary>
    /// Lowers the volume by deltaTime/fadeSpeed each frame, so fadeSpeed is the seconds a full drop
    /// from 1 to 0 would take. At 0.01 or below it snaps to 0 and stops the source.
    /// </summary>
    private IEnumerator FadeOut(AudioSource source, float fadeSpeed)
    {
        while (source.volume > 0.01f)
        {
            source.volume -= Time.deltaTime / fadeSpeed;
            yield return null;
        }

        source.volume = 0f;
        source.Stop();
    }

    /// <summary>
    /// Restarts the source from silence and raises it each frame until it reaches maxVolume; the
    /// last step may overshoot slightly because nothing clamps it.
    /// </summary>
    private IEnumerator FadeIn(AudioClip clip, AudioSource source, bool loop, float maxVolume, float fadeSpeed)
    {
        source.clip = clip;
        source.volume = 0;
        source.loop = loop;
        source.Play();

        while (source.volume < maxVolume)
        {
            source.volume += Time.deltaTime / fadeSpeed;
            yield return null;
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so every clip can be picked, and clips
    /// must not be empty. Play replaces whatever EfxSource was playing, unlike the one-shot star
    /// sounds.
    /// </summary>
    public void RandomizeSfx (params AudioClip[] clips)
	{
		int randomIndex = Random.Range(0, clips.Length);

        EfxSource.volume = 0.3f;
        EfxSource.clip = clips[randomIndex];
		EfxSource.Play();
	}
}
