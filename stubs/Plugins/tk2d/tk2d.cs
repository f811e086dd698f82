// Replacement for tk2d's animated sprite (a 2D toolkit that can't be had here): it plays a clip of
// a given length and calls animationCompleteDelegate when a clip that does not loop ends.
// Own code, written from the game's calls.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dAnimatedSprite : MonoBehaviour
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public AnimationCompleteDelegate animationCompleteDelegate;
	public float clipLength = 1f;
	public bool loop = false;
	public bool playAutomatically = true;
	float mTime;
	bool mPlaying;

	void Start() { if (playAutomatically) Play(); }

	public void Play() { mTime = 0f; mPlaying = true; }

	void Update()
	{
		if (!mPlaying) return;
		mTime += Time.deltaTime;
		if (mTime < clipLength) return;
		if (loop) { mTime -= clipLength; return; }
		mPlaying = false;
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, 0);
	}
}
