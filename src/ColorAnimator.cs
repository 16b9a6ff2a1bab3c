/*
 * Pushes m_Color onto the sprite every frame, so animating that field drives the tint; each enable
 * first restores the colour read in Awake.
 */
using UnityEngine;

public class ColorAnimator : MonoBehaviour
{
	private tk2dBaseSprite m_Sprite;

	private Color m_OriginalColor;

	public Color m_Color = Color.white;

	private void Awake()
	{
		this.m_Sprite = base.GetComponent<tk2dBaseSprite>();
		this.m_OriginalColor = this.m_Sprite.color;
	}

	private void Update()
	{
		if (this.m_Sprite != null)
		{
			this.m_Sprite.color = this.m_Color;
		}
		else
		{
			Debug.Log("Sprite null");
		}
	}

	private void OnEnable()
	{
		this.m_Sprite.color = this.m_OriginalColor;
	}
}
