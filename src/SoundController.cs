/*
 * Plays background music for the current world and applies the music and sound-effect toggles,
 * saving both in AppPrefs. Music volume is the product of two values that Update eases each frame:
 * currentSourceVolume, which ramps toward maxVolume, and currentVolumeMult, which follows the
 * music toggle's target. Sound-effect volume changes at once on every listed source. Init runs
 * from Awake and needs GameMaster.Instance and both toggles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the controller that awakes last is the one kept.
    /// </summary>
    public static SoundController instance;
    public enum SoundEffects { entraLivro, saiLivro }
    public AudioSource source;
    public List<AudioSource> sourceSFX;
    public AudioSource sourceSFXMain;
    public Toggle musicToggle;
    public Toggle sfxToggle;
    public AudioClip medievalBGM;
    public AudioClip dinossauroBGM;
    public AudioClip detetiveBGM;
    public AudioClip fantasiaBGM;
    public AudioClip pirataBGM;
    public AudioClip vanBGM;
    public bool stopWhenAtZero;
    public float maxVolume = 1;
    public float transitionTime = 0.8f;
    WORLD world;
    private bool musicToggleInitialState, sfxToggleInitialState;
    private bool musicToggleCurrentState, sfxToggleCurrentState;

    float currentVolumeMult = 1;
    float volumeMult = 1;
    bool init = false;
    float currentSourceVolume;

    void Awake()
    {
        if (!init)
            Init();

        currentSourceVolume = 0;
        instance = this;
    }

    void Init()
    {
        init = true;
        // Music is stored as a float and effects as an int; each counts as on when greater than 0,
        // with 1 passed as the default.
        musicToggleInitialState = AppPrefs.GetFloat("musicVolume", 1) > 0;
        sfxToggleInitialState = AppPrefs.GetInt("sfxVolume", 1) > 0;

        musicToggleCurrentState = musicToggleInitialState;
        sfxToggleCurrentState = sfxToggleInitialState;

        musicToggle.onValueChanged.AddListener(OnMusicToggle);
        sfxToggle.onValueChanged.AddListener(OnSFXToggle);

        // The listeners are attached first, so assigning isOn runs OnMusicToggle or OnSFXToggle
        // whenever the stored state differs from the toggle's current value.
        musicToggle.isOn = musicToggleInitialState;
        sfxToggle.isOn = sfxToggleInitialState;

        musicToggle.graphic.gameObject.SetActive(musicToggle.isOn);

        SetState(GameMaster.Instance.worldNow);
    }

    public void SetState(WORLD world)
    {
        // A world with no matching branch keeps the previous clip.
        if (world == WORLD.Van)
        {
            source.clip = vanBGM;
        }
        else if(world == WORLD.Medieval)
        {
            source.clip = medievalBGM;
        }
        else if (world == WORLD.Dinossauro)
        {
            source.clip = dinossauroBGM;
        }
        else if (world == WORLD.Detetive)
        {
            source.clip = detetiveBGM;
        }
        else if (world == WORLD.Fantasia)
        {
            source.clip = fantasiaBGM;
        }
        else if (world == WORLD.Piratas)
        {
            source.clip = pirataBGM;
        }

        if (!source.isPlaying && source.clip != null)
            source.Play();
    }

    public void OnMusicToggle(bool state)
    {
        GameMaster.Instance.uiController.PlayEffect(5);
        musicToggleCurrentState = state;
        musicToggle.graphic.gameObject.SetActive(state);
        // maxVolume also becomes the target multiplier, so at full ramp the music plays at
        // maxVolume squared; for example, 0.5 gives 0.25.
        float volume = !state ? 0 : maxVolume;
        AppPrefs.SetFloat("musicVolume", volume);
        volumeMult = volume;
    }

    public void OnSFXToggle(bool state)
    {
        GameMaster.Instance.uiController.PlayEffect(5);
        sfxToggleCurrentState = state;
        sfxToggle.graphic.gameObject.SetActive(state);
        // Effects switch instantly between 0 and 1, with no fade and no maxVolume.
        float volume = !state ? 0 : 1;
        AppPrefs.SetInt("sfxVolume", !state ? 0 : 1);

        for (int i = 0; i < sourceSFX.Count; i++)
        {
            sourceSFX[i].volume = volume;
        }

        sourceSFXMain.volume = volume;
    }

    void Update()
    {
        if (currentVolumeMult != volumeMult)
        {
            // Moves 2 units per second, so muting from 1 to 0 takes half a second.
            currentVolumeMult = Mathf.MoveTowards(currentVolumeMult, volumeMult, Time.deltaTime * 2f);
        }

        if (source.isPlaying)
        {
            float v = currentSourceVolume;

            if (v != maxVolume)
            {
                // Rises at 1/transitionTime per second; with maxVolume 1 and transitionTime 0.8,
                // going from 0 to full volume takes 0.8 seconds.
                v = Mathf.MoveTowards(v, maxVolume, Time.deltaTime / transitionTime);
                currentSourceVolume = v;
            }

            // Stops the music once the ramped volume is at 0 and stopWhenAtZero is set.
            if (v == 0 && stopWhenAtZero)
            {
                source.Stop();
            }

            source.volume = currentSourceVolume * currentVolumeMult;
        }
    }

    /// <summary>
    /// Plays on the main SFX source, so the effects toggle's volume applies.
    /// </summary>
    public void PlayAudio(AudioClip audio)
    {
        sourceSFXMain.PlayOneShot(audio);
    }
}
