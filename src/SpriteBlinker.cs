/*
 * Blinks a sprite by easing its color to blinkColor and back over each 2*blinkDelay cycle.
 */
using UnityEngine;

public class SpriteBlinker : MonoBehaviour
{
	public float blinkDelay = 1.0f;
	public Color blinkColor;
	
	private SpriteRenderer mSpriteRenderer;
	private float mCurrTime;
	private Color mOriginalColor;
	
	void OnEnable ()
    {
		mSpriteRenderer = GetComponent<SpriteRenderer>();
		mCurrTime = blinkDelay * 2.0f;
		mOriginalColor = mSpriteRenderer.color;
	}
	
	void Update ()
    {
		mCurrTime -= Time.deltaTime;
        
		if (mCurrTime < 0.0f) {
			mCurrTime = blinkDelay * 2.0f;
		}

        // The timer runs from 2d down to 0, so this goes 1 to 0 to 1: with d = 1, one second left
        // gives pure blinkColor.
        float blinkRatio = Mathf.Abs(mCurrTime-blinkDelay)/(blinkDelay);
        Color blink = Color.Lerp(blinkColor, mOriginalColor,blinkRatio);

        mSpriteRenderer.color = blink;

    }
}
