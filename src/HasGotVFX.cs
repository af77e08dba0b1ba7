/*
 * Shows the stamp for duration seconds, hides it, then calls OnFinished and, bufferTime seconds
 * later, OnBufferTimeFinished; IsPlaying is true only while the stamp shows.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The "received" stamp effect: it plays, raises OnFinished when done and, after a short pause,
/// OnBufferTimeFinished.
/// </summary>
public class HasGotVFX : MonoBehaviour
{
    public GameObject stamp;
    public float duration = 0.5f;
    public float bufferTime = 0.5f;

    public Action OnFinished;
    public Action OnBufferTimeFinished;

    private bool isPlaying;
    public bool IsPlaying
    {
        get { return isPlaying; }
    }

    public void PlayAnimation()
    {
        // Stopping the earlier run restarts the effect from the start, so a stale run cannot hide
        // the new stamp or fire its callbacks early.
        StopAllCoroutines();
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        isPlaying = true;
        stamp.SetActive(true);
        yield return new WaitForSeconds(duration);
        stamp.SetActive(false);
        isPlaying = false;
        if (OnFinished != null)
        {
            OnFinished();
        }
        yield return new WaitForSeconds(bufferTime);
        if (OnBufferTimeFinished != null)
        {
            OnBufferTimeFinished();
        }
    }
}
