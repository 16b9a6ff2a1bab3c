/*
 * Plays the trash thrown by the third boss and the optional bomb hidden in its container.
 * Boss3.UseShovel calls Activate, which shows three paper animations and, if the container holds a
 * bomb, plays the bomb animation and takes the bomb out of the container. The bomb animation's
 * event reaches OnBombEnd through TrashBomb. That method plays every explosion sprite and posts
 * OnBombExploded, which Boss3 counts as a hit. Reset hides everything again.
 */
using UnityEngine;

/*
 * The class of the trash displayed in boss 3
 */
public class Trash : MonoBehaviour
{
	public tk2dAnimatedSprite[]	m_PaperAnims = new tk2dAnimatedSprite[3];
	public ContainerInteraction	m_Container;
	public GameObject			m_BombExplosion;

	public Animation			m_BombAnim;

	private int					m_ExplosionCount;

	private void Start()
	{
		for(int i = 0; i < 3; i++)
		{
			m_PaperAnims[i].gameObject.SetActive(false);
		}
		m_BombAnim.gameObject.SetActive(false);
		m_BombExplosion.SetActive(false);
	}

	private void Update()
	{
	}

	public void Activate()
	{
		// Activate the paper
		for(int i = 0; i < 3; i++)
		{
			m_PaperAnims[i].gameObject.SetActive(true);
			m_PaperAnims[i].Play();
		}
		// The end of paper part 0 hides all three papers.
		m_PaperAnims[0].animationCompleteDelegate = OnPaperEnd;

		// Activate the bomb
		if(m_Container.HasBomb())
		{
			m_BombAnim.gameObject.SetActive(true);
			m_BombAnim.Play();
			// Removing the bomb means the next shovel use throws only paper unless the container
			// gets another bomb.
			m_Container.RemoveBomb();
		}
	}
	public void Reset()
	{
		for(int i = 0; i < 3; i++)
		{
			m_PaperAnims[i].gameObject.SetActive(false);
		}
		m_BombAnim.gameObject.SetActive(false);
		m_BombExplosion.SetActive(false);
		m_ExplosionCount = 0;
	}
	public void OnBombEnd()
	{
		// Disable the bomb
		m_BombAnim.gameObject.SetActive(false);

		// Start the explosion
		m_BombExplosion.SetActive(true);
		// Restarted for each explosion so completions are counted afresh.
		m_ExplosionCount = 0;
		tk2dAnimatedSprite[] animsInExplosion = m_BombExplosion.GetComponentsInChildren<tk2dAnimatedSprite>();
		foreach(tk2dAnimatedSprite anim in animsInExplosion)
		{
			anim.GetComponent<Renderer>().enabled = true;
			anim.Play();
			anim.animationCompleteDelegate = OnExplosionPartEnd;
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnBombExploded");

        // Play a sound
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_EXPLOSION);
	}

	private void OnPaperEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		for(int i = 0; i < 3; i++)
		{
			m_PaperAnims[i].gameObject.SetActive(false);
		}
	}
	private void OnExplosionPartEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		sprite.GetComponent<Renderer>().enabled = false;
		m_ExplosionCount++;
		// Completions come from every animated sprite under the explosion but are compared with
		// its direct child count. With three children holding one sprite each, the third
		// completion hides the explosion.
		if(m_ExplosionCount == m_BombExplosion.transform.childCount)
		{
			m_BombExplosion.SetActive(false);
		}
	}
}
