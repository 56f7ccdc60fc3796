/*
 * Plays sound effects and switches global volume for the game. Each Play method picks one clip at
 * random from its inspector-assigned array, the pouring clip is started and stopped through guards
 * that ignore repeat calls, and ToggleAudio flips a mute flag that moves the mixer's exposed
 * "Volume" parameter and relabels the UI button.
 */
using UnityEngine;
using UnityEngine.Audio;
using TMPro;

public class AudioManager : MonoBehaviour
{
    public AudioSource[] coinAudios;
    public AudioSource[] clingAudios;
    public AudioSource[] positiveAudios;
    public AudioSource[] negativeAudios;
    public AudioSource pooringAudio;
    public TMP_Text audioButtonText;
    public AudioMixer AudioMixer;

    private bool isMuted = false;

    // Start is called before the first frame update
    private void Start()
    {
        // Begins at the same level ToggleAudio restores on unmute, so the first toggle moves from
        // audible to muted.
        AudioMixer.SetFloat("Volume", -10);
    }

    public void PlayRandomCoinSound()
    {
        // The integer overload excludes the upper bound, so a four-clip array yields indices 0 to
        // 3.
        int randomIndex = Random.Range(0, coinAudios.Length);
        coinAudios[randomIndex].Play();
    }

    public void PlayRandomClingSound()
    {
        int randomIndex = Random.Range(0, clingAudios.Length);
        clingAudios[randomIndex].Play();
    }

    public void PlayRandomPositiveSound()
    {
        int randomIndex = Random.Range(0, positiveAudios.Length);
        positiveAudios[randomIndex].Play();
    }

    public void PlayRandomNegativeSound()
    {
        int randomIndex = Random.Range(0, negativeAudios.Length);
        negativeAudios[randomIndex].Play();
    }

    public void StartPooing()
    {
        // Returning while the clip plays keeps repeated calls from restarting it from the
        // beginning.
        if (pooringAudio.isPlaying) return;
        pooringAudio.Play();
    }

    public void StopPooring()
    {
        if (!pooringAudio.isPlaying) return;
        pooringAudio.Stop();
    }

    public void ToggleAudio()
    {
        if (isMuted)
        {
            isMuted = false;
            AudioMixer.SetFloat("Volume", -10);
            audioButtonText.text = "Mute";
        }
        else
        {
            isMuted = true;
            // Drops the mixer from -10 to -80.
            AudioMixer.SetFloat("Volume", -80);
            audioButtonText.text = "Unmute";
        }
    }
}
