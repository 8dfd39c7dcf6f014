/*
 * Keeps a game-level pause apart from Unity time. isPaused is the pause flag. pauseTime adds up
 * the seconds spent paused, which the time property subtracts from Time.time. Every DelayedAction
 * sequence is stored so that Pause stops and resumes it together with the flag. Pause raises
 * onToggledPause only when the flag actually changes. The P key toggles it.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class TimeManager : MonoBehaviour {
	public delegate void ToggledPause (bool isPause);
	public static event ToggledPause onToggledPause;

	public static bool isPaused = false;
	public static float pauseTime = 0f;
	static List<Sequence> sequences = new List<Sequence>();

	void Awake () {
		DebugManager.AddTrace("isPaused", () => { return isPaused.ToString(); });
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.P)) TogglePause();

		if (isPaused) pauseTime += Time.deltaTime;
	}

	/// <summary>
	/// For example, Time.time 30 with 4 paused seconds in total gives 26.
	/// </summary>
	public static float time { get { return Time.time - pauseTime; } }

	public static void Freeze (float time) {
		Pause(true);

		// This sequence is not in the list, so it keeps running while the game is paused and ends
		// the freeze after the given time.
		Sequence freezeSeq = DOTween.Sequence();
		freezeSeq.AppendInterval(time);
		freezeSeq.AppendCallback(() => {
			Pause(false);
		});
	}

	public static void TogglePause () {
		Pause(!isPaused);
	}
	
	public static void Pause (bool isPause) {
		if (isPaused != isPause) {
			isPaused = isPause;
			for (int aSeq = 0; aSeq < sequences.Count; aSeq++) {
				if (isPause) sequences[aSeq].Pause();
				else sequences[aSeq].Play();
			}

			if (onToggledPause != null) onToggledPause(isPause);
		}
	}

	public static Action DelayedAction (float delay, TweenCallback callback) {
		Sequence displaySeq = DOTween.Sequence();
		displaySeq.AppendInterval(delay);
		displaySeq.AppendCallback(callback);
		displaySeq.Play();
		// Added to the list so that pausing the game also stops this delay. Finished or killed
		// entries are removed first.
		sequences.RemoveAll(s => !s.IsActive());
		sequences.Add(displaySeq);

		return new Action(displaySeq);
	}

	/// <summary>
	/// Handle over one DelayedAction sequence that lets a caller pause, resume or kill that delay
	/// alone.
	/// </summary>
	public class Action {
		Sequence mSequence;
		
		public Action (Sequence cSequence = null) {
			mSequence = cSequence;
		}

		public void Pause () {
			mSequence.Pause();
		}

		public void Play () {
			mSequence.Play();
		}

		public void Kill (bool isComplete = false) {
			mSequence.Kill(isComplete);
		}
	}
}
