using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the object named "AudioManager" in every scene. Music loops on one source, every other
/// clip plays once on a second source, so the mute switch (AudioListener.volume) governs all of it.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioClip fireCrackSound, charThrow, charLaugh, charLaugh2, charKnock, charSad, conAnimSound, rewardAnimSound;

    public AudioClip mainMenuBGSound, gameplayBGSound;
    public AudioClip gameOverHighScoreSound, gameOverLowScoreSound;
    public AudioClip buttonClickSound;

    // hitSounds[i] belongs to hitMaterials[i]; any other material plays defaultHitSound.
    public PhysicsMaterial2D[] hitMaterials = new PhysicsMaterial2D[0];
    public AudioClip[] hitSounds = new AudioClip[0];
    public AudioClip defaultHitSound;

    AudioSource bgSource;
    AudioSource sfxSource;

    void Awake()
    {
        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.loop = true;
        sfxSource = gameObject.AddComponent<AudioSource>();
    }

    public void Stab(AudioClip clip, float delay)
    {
        StartCoroutine(PlayAfter(clip, delay));
    }

    IEnumerator PlayAfter(AudioClip clip, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        sfxSource.PlayOneShot(clip);
    }

    public void PlayMainMenuBGSound()
    {
        PlayBG(mainMenuBGSound);
    }

    public void PlayGameplayBGSound()
    {
        PlayBG(gameplayBGSound);
    }

    void PlayBG(AudioClip clip)
    {
        bgSource.Stop();
        bgSource.clip = clip;
        bgSource.Play();
    }

    public void PlayGameOverHighScoreSound()
    {
        sfxSource.PlayOneShot(gameOverHighScoreSound);
    }

    public void PlayGameOverLowScoreSound()
    {
        sfxSource.PlayOneShot(gameOverLowScoreSound);
    }

    public void ButtonClickSound()
    {
        sfxSource.PlayOneShot(buttonClickSound);
    }

    public void PlayDestructionSound(Vector3 position, PhysicsMaterial2D material)
    {
        int i = System.Array.IndexOf(hitMaterials, material);
        sfxSource.PlayOneShot(i >= 0 ? hitSounds[i] : defaultHitSound);
    }
}
