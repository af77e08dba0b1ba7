/*
 * Makes an eye sprite blink: alpha 0 is the open state and alpha 1 the closed state, and Update
 * alternates them on a RealTime-based timer.
 */
using UnityEngine;

public class EyeAnimation : MonoBehaviour
{
    public UISprite eyeSprite;

    public float closeTime = 0.15f;
    public float firstEyeAnimationTime = 2f;
    public int nextMinAnimationTime = 2; // in seconds
    public int nextMaxAnimationTime = 6;  

    float timer;
    bool isClosed;
    float nextAnimationTime;
    bool isFirstClose = true;

    void Start()
    {
        nextAnimationTime = firstEyeAnimationTime;
        eyeSprite.alpha = 0;
    }

    void Update()
    {
        timer += RealTime.deltaTime;
        if (timer > nextAnimationTime)
        {
            if (isClosed)
            {
                // Integer Random.Range excludes the max, so open spells last a whole 2 to 5
                // seconds with the defaults; the first close lasts twice closeTime.
                nextAnimationTime = System.Convert.ToSingle(UnityEngine.Random.Range(nextMinAnimationTime, nextMaxAnimationTime));
                isClosed = false;
                eyeSprite.alpha = 0;
            }
            else
            {
                if(isFirstClose)
                {
                    nextAnimationTime = closeTime * 2;
                }
                else
                {
                    nextAnimationTime = closeTime;
                }
                isFirstClose = false;
                isClosed = true;
                eyeSprite.alpha = 1;
            }
            timer = 0;
        }
    }
}
