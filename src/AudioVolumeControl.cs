using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on a music AudioSource: FadeIn starts it and raises its volume, FadeOut lowers it and stops it.
/// </summary>
public class AudioVolumeControl : MonoBehaviour
{
    public float maxVolume = 1f;
    public float step = 0.1f;

    public void FadeIn()
    {
        StartCoroutine(Fade(step));
    }

    public void FadeOut()
    {
        StartCoroutine(Fade(-step));
    }

    IEnumerator Fade(float change)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (change > 0 && !source.isPlaying)
        {
            source.volume = 0f;
            source.Play();
        }
        while (source.isPlaying && (change > 0 ? source.volume < maxVolume : source.volume > 0f))
        {
            source.volume = System.Math.Clamp(source.volume + change, 0f, maxVolume);
            yield return new WaitForSeconds(0.1f);
        }
        if (source.volume <= 0f)
        {
            source.Stop();
        }
    }
}
