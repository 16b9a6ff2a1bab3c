/*
 * Fades a sprite's alpha over fadeDuration seconds, then disables itself; FadeIn runs startAlpha
 * to endAlpha, FadeOut the reverse, and both re-enable the component to restart.
 */
using UnityEngine;

public class SpriteFader : MonoBehaviour
{
    public float fadeDuration = 0.5f;
    public float startAlpha = 1.0f;
    public float endAlpha;
    SpriteRenderer spr;
    float currentTime;

    /// <summary>
    /// Working range for the current fade; both are 0 until FadeIn or FadeOut sets them.
    /// </summary>
    float _startAlpha;
    float _endAlpha;

	void OnEnable ()
    {
        spr = GetComponent<SpriteRenderer>();
        currentTime = 0;
    }
	
	void Update ()
    {
        currentTime += Time.deltaTime;
        // Clamped so the last frame lands exactly on the end alpha.
        currentTime = Mathf.Min(currentTime, fadeDuration);
        Color c = spr.color;
        c.a = Mathf.Lerp(_startAlpha, _endAlpha, currentTime/fadeDuration);
        spr.color = c;
        if(currentTime >= fadeDuration)
        {
            enabled = false;
        }
    }
    
    void FadeIn()
    {
        enabled = true;
        currentTime = 0;
        _startAlpha = startAlpha;
        _endAlpha  = endAlpha;
    }

    void FadeOut()
    {
        enabled = true;
        currentTime = 0;
        _startAlpha = endAlpha;
        _endAlpha = startAlpha;
    }
}
