/*
 * Plays the game's background music and sound effects through two AudioSources, one holding the
 * current music track and one layering one-shot effects. Other scripts reach it through the static
 * instance claimed in Awake. Each named Play method forwards one inspector-assigned clip to
 * PlayMusic or PlaySFX. The two volume setters change the matching source and store the value in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to run Awake; callers use it without a null check, so one must
    /// exist before their first call.
    /// </summary>
    public static AudioManager instance;
    public AudioSource musicSource;
    public AudioSource sfxSource;

    // Define your AudioClips
    public AudioClip menuMusic;
    public AudioClip level1Music;
    public AudioClip bossBattleMusic;
    public AudioClip buttonClickSound;
    public AudioClip playerJumpSound;
    public AudioClip playerMeleeAttackSound;
    public AudioClip BeHitSound;
    public AudioClip monsterAttackSound;
    public AudioClip levelUpSound;
    public AudioClip gameOverSound;
    public AudioClip ambientSound;
    public AudioClip openMenuSound;
    public AudioClip BossHitSound;
    public AudioClip BossDeathSound;
    public AudioClip LightingSound;
    public AudioClip LightingBallSound;
    public AudioClip SwitchStateSound;
    public AudioClip MoveSound;
    public AudioClip DashSound;

    // Audio clip dictionary
    Dictionary<int, AudioClip> dict = new Dictionary<int, AudioClip>();

    /// <summary>
    /// The value passed in is what gets stored under SFXVolume; SetMusicVolume does the same for
    /// MusicVolume.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        sfxSource.volume = volume; // volume 속성에 값 할당
        PlayerPrefs.SetFloat("SFXVolume", volume); // 볼륨 값을 PlayerPrefs에 저장
    }

    public void SetMusicVolume(float volume)
    {
        musicSource.volume = volume; // volume 속성에 값 할당
        PlayerPrefs.SetFloat("MusicVolume", volume); // 볼륨 값을 PlayerPrefs에 저장
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy destroys its whole GameObject, not just this component, so any other
            // components on that object go with it.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Assigning the clip and then calling Play starts the track from its beginning, so passing the
    /// track already playing restarts it.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.Play();
    }
    /// <summary>
    /// PlayOneShot layers the clip over effects already sounding and leaves sfxSource.clip
    /// unchanged, so rapid calls don't cut each other off.
    /// </summary>
    public void PlaySFX(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }

    public void PlaymenuMusic()
    {
        PlayMusic(menuMusic);
    }
    public void Playlevel1Music()
    {
        PlayMusic(level1Music);
    }
    public void PlaybossBattleMusic()
    {
        PlayMusic(bossBattleMusic);
    }


    /// <summary>
    /// These wrappers let UI events or other scripts trigger a sound without holding a clip
    /// reference.
    /// </summary>
    public void PlayButtonClickSound()
    {
        PlaySFX(buttonClickSound);
    }

    public void PlayPlayerJumpSound()
    {
        PlaySFX(playerJumpSound);
    }

    public void PlayPlayerMeleeAttackSound()
    {
        PlaySFX(playerMeleeAttackSound);
    }

    public void PlayBeHitSound()
    {
        PlaySFX(BeHitSound);
    }

    public void PlayMonsterAttackSound()
    {
        PlaySFX(monsterAttackSound);
    }

    public void PlayLevelUpSound()
    {
        PlaySFX(levelUpSound);
    }

    public void PlayGameOverSound()
    {
        PlaySFX(gameOverSound);
    }

    public void PlayAmbientSound()
    {
        PlaySFX(ambientSound);
    }

    public void PlayOpenMenuSound()
    {
        PlaySFX(openMenuSound);
    }

    public void PlayBossHitSound()
    {
        PlaySFX(BossHitSound);
    }

    public void PlayBossDeathSound()
    {
        PlaySFX(BossDeathSound);
    }
    public void PlayLightingSound()
    {
        PlaySFX(LightingSound);
    }

    public void PlayLightingBallSound()
    {
        PlaySFX(LightingBallSound);
    }

    public void PlaySwitchStateSound()
    {
        PlaySFX(SwitchStateSound);
    }

    public void PlayMoveSound()
    {
        PlaySFX(MoveSound);
    }

    public void PlayDashSound()
    {
        PlaySFX(DashSound);
    }

    /// <summary>
    /// Stops the current track before swapping clips, so the new one always starts from zero.
    /// </summary>
    public void ChangeBackgroundMusic(AudioClip newMusic)
    {
        musicSource.Stop();
        musicSource.clip = newMusic;
        musicSource.Play();
    }
}
