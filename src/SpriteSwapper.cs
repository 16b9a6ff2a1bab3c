/*
 * Alternates two sprite renderers every swapDelay seconds, starting each enable with the base
 * sprite shown and the active one hidden.
 */
using UnityEngine;

public class SpriteSwapper : MonoBehaviour {

	public float swapDelay = 1.0f;

	public SpriteRenderer baseSprite;
	public SpriteRenderer activeSprite;
	
	private float mCurrTime;

	void OnEnable ()
    {
        mCurrTime = swapDelay;

		baseSprite.enabled = true;
		activeSprite.enabled = false;
	}
	
	void Update ()
    {
		mCurrTime -= Time.deltaTime;

		if (mCurrTime < 0.0f)
        {
			mCurrTime = swapDelay;

			baseSprite.enabled = !baseSprite.enabled;
			activeSprite.enabled = !activeSprite.enabled;
		}
	}
}
