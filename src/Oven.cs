using UnityEngine;

/*
 * The class of the Boss 3 ovens
 */
public class Oven : MonoBehaviour
{
	public OvenVisionCone			m_Cone;
	public GameObject				m_Light;
	public tk2dAnimatedSprite		m_OpenAnim;
	public tk2dAnimatedSprite		m_CloseAnim;

	private void Start()
	{
		// Initialize data
		m_Light.SetActive(false);
	}

	private void Update()
	{
	}

	/// <summary>
	/// The cone is not armed here. Detection starts only when the open animation completes in
	/// OnOpenEnd, so the player has the clip's length to react.
	/// </summary>
	public void Open()
	{
		// Start the animation
		m_OpenAnim.gameObject.SetActive(true);
		m_CloseAnim.gameObject.SetActive(false);
		m_OpenAnim.Play();
		m_OpenAnim.animationCompleteDelegate = OnOpenEnd;

		// Sound
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_OVEN_OPEN);
	}

	/// <summary>
	/// Detection stops at once, before the closing animation plays.
	/// </summary>
	public void Close()
	{
		// Stop the detection
		m_Cone.Close();

		// Set the animation
		m_OpenAnim.gameObject.SetActive(false);
		m_CloseAnim.gameObject.SetActive(true);
		m_CloseAnim.Play();
		m_Light.SetActive(false);

		// Sound
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_OVEN_CLOSE);
	}
	public bool IsInside(Vector3 pos)
	{
		return m_Cone.IsInside(pos);
	}

	/// <summary>
	/// Play then Stop leaves the open sprite shown without running its clip. OnOpenEnd therefore
	/// never arms the cone on reset.
	/// </summary>
	public void Reset()
	{
		// Stop the detection
		m_Cone.Close();

		// Set the animation
		m_OpenAnim.gameObject.SetActive(true);
		m_OpenAnim.Play();
		m_OpenAnim.Stop();
		m_CloseAnim.gameObject.SetActive(false);
		m_Light.SetActive(false);
	}

	private void OnOpenEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		// Start the detection
		m_Cone.Open();

		// Display the light
		m_Light.SetActive(true);
	}
}
