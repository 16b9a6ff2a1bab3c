// Stand-in for 2D Toolkit's sprite animation: tk2dAnimatedSprite plays the clips of its tk2dSpriteAnimation on
// the engine's frame loop, frame by frame at the clip's fps, calls animationEventDelegate on each frame that
// carries an event and animationCompleteDelegate when a clip played once reaches its end. The clips are art:
// they come as plain data from Resources/SpriteClips.txt (tk2dSpriteAnimation.LoadClips). Nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public bool triggerEvent;
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	// The clips of those names from Resources/SpriteClips.txt, in the order given (a clip's index is its
	// clipId). A line reads: <clipName> <frameCount> <fps> <loop|once> [<frameIndex>:<eventInfo> ...]
	public static tk2dSpriteAnimationClip[] LoadClips(params string[] names)
	{
		Dictionary<string, string[]> lines = new Dictionary<string, string[]>();
		TextAsset data = (TextAsset)Resources.Load("SpriteClips");
		foreach (string line in data.text.Split('\n'))
		{
			string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length > 0 && !parts[0].StartsWith("#"))
				lines[parts[0]] = parts;
		}

		List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
		foreach (string name in names)
		{
			string[] parts;
			if (!lines.TryGetValue(name, out parts))
			{
				Debug.LogError("SpriteClips has no clip " + name);
				continue;
			}

			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
			clip.name = name;
			clip.frames = new tk2dSpriteAnimationFrame[int.Parse(parts[1], CultureInfo.InvariantCulture)];
			for (int i = 0; i < clip.frames.Length; i++)
				clip.frames[i] = new tk2dSpriteAnimationFrame();
			clip.fps = float.Parse(parts[2], CultureInfo.InvariantCulture);
			clip.wrapMode = parts[3] == "once" ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop;
			for (int i = 4; i < parts.Length; i++)
			{
				int colon = parts[i].IndexOf(':');
				tk2dSpriteAnimationFrame frame = clip.frames[int.Parse(parts[i].Substring(0, colon), CultureInfo.InvariantCulture)];
				frame.triggerEvent = true;
				frame.eventInfo = parts[i].Substring(colon + 1);
			}
			clips.Add(clip);
		}
		return clips.ToArray();
	}
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public tk2dSpriteAnimation anim;
	// The clip shown, and the one Play() starts.
	public int clipId;
	// Plays the clip clipId when the sprite starts.
	public bool playAutomatically;

	public AnimationCompleteDelegate animationCompleteDelegate;
	public AnimationEventDelegate animationEventDelegate;

	bool m_Playing;
	bool m_Paused;
	float m_ClipTime;
	// Frames counted from the clip's start (past its length when it loops); the last one whose event was seen.
	int m_LastFrame;
	// Counts the Play calls, so a delegate that plays another clip ends the frame's work on the old one.
	int m_PlayCount;

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return anim != null && clipId >= 0 && clipId < anim.clips.Length ? anim.clips[clipId] : null; }
	}

	public bool Paused
	{
		get { return m_Paused; }
		set { m_Paused = value; }
	}

	void Start()
	{
		if (playAutomatically)
			Play();
	}

	public int GetClipIdByName(string name)
	{
		if (anim != null)
			for (int i = 0; i < anim.clips.Length; i++)
				if (anim.clips[i].name == name)
					return i;
		return -1;
	}

	public void Play()
	{
		Play(clipId, 0.0f);
	}

	public void Play(string name)
	{
		Play(GetClipIdByName(name), 0.0f);
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime)
	{
		Play(anim != null ? System.Array.IndexOf(anim.clips, clip) : -1, clipStartTime);
	}

	// From clipStartTime seconds into the clip; an id that names no clip plays nothing.
	public void Play(int clipId, float clipStartTime)
	{
		if (anim == null || clipId < 0 || clipId >= anim.clips.Length)
			return;
		this.clipId = clipId;
		m_ClipTime = clipStartTime;
		m_LastFrame = (int)(clipStartTime * anim.clips[clipId].fps) - 1;
		m_Playing = true;
		m_PlayCount++;
	}

	public void Stop()
	{
		m_Playing = false;
	}

	public void Pause()
	{
		m_Paused = true;
	}

	public void Resume()
	{
		m_Paused = false;
	}

	void Update()
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (!m_Playing || m_Paused || clip == null || clip.frames.Length == 0)
			return;

		m_ClipTime += Time.deltaTime;
		int frame = (int)(m_ClipTime * clip.fps);
		bool ended = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= clip.frames.Length;
		if (ended)
			frame = clip.frames.Length - 1;

		int playCount = m_PlayCount;
		// A long frame of the game passes each frame of the clip at most once.
		for (int i = Mathf.Max(m_LastFrame + 1, frame - clip.frames.Length + 1); i <= frame; i++)
		{
			int frameNum = i % clip.frames.Length;
			if (clip.frames[frameNum].triggerEvent && animationEventDelegate != null)
			{
				animationEventDelegate(this, clip, clip.frames[frameNum], frameNum);
				if (m_PlayCount != playCount)
					return;
			}
		}
		m_LastFrame = frame;

		if (ended)
		{
			m_Playing = false;
			if (animationCompleteDelegate != null)
				animationCompleteDelegate(this, clipId);
		}
	}
}
