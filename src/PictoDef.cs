/*
 * Shows a sprite that jitters in place: Display sets the sprite and starts a Shake loop that
 * reschedules itself through TimeManager every 0.1 seconds until Hide cancels it.
 */
using UnityEngine;
using DG.Tweening;

public class PictoDef : MonoBehaviour
{
	private TimeManager.Action shake = new TimeManager.Action ();

	// cache
	private Transform mTransform;
	private SpriteRenderer mSpriteR;
	private Vector3 startLocalPos;

	void Awake ()
	{
		// cache
		mTransform = transform;
		mSpriteR = GetComponent<SpriteRenderer> ();

		startLocalPos = mTransform.localPosition;
	}

	#region Public methods

	public void Display (Sprite nSprite)
	{
		mSpriteR.enabled = true;
		mSpriteR.sprite = nSprite;
		mTransform.localPosition = startLocalPos;
		Shake ();
	}

	#endregion

	#region Private methods

	void Shake ()
	{
		// The pending step is cancelled first, so repeated Display calls do not start a second
		// loop.
		shake.Kill (false);
		// Integer Random.Range excludes its max, so each axis gets -1, 0 or 1, scaled to a 0.01
		// offset around the start position.
		int x = Random.Range (-1, 2);
		int y = Random.Range (-1, 2);
		Vector3 moveAmount = new Vector3 (x, y, 0f) * 0.01f;
		mTransform.localPosition = startLocalPos + moveAmount;
		shake = TimeManager.DelayedAction (0.1f, () => {
			Shake ();
		});
	}

	#endregion

	#region Public methods

	public void Hide ()
	{
		shake.Kill (false);
		mSpriteR.enabled = false;
	}

	#endregion
}
