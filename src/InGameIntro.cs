/*
 * Plays an intro panel as a coroutine in three stages: in, idle, then out. The idle stage ends
 * when its clip stops or when OnDismiss or Dismiss sets the flag, and then the out clip runs to
 * completion.
 */
using UnityEngine;
using System.Collections;

public class InGameIntro : MonoBehaviour {

	[SerializeField] private Animation anim;
	[SerializeField] private string animIn;
	[SerializeField] private string animIdle;
	[SerializeField] private string animOut;
	[SerializeField] private bool useBlur;

	private bool _dismiss;

	public bool UseBlur
	{
		get
		{
			return useBlur;
		}
	}

	public bool Dismiss
	{
		set
		{
			_dismiss = value;
		}
		get
		{
			return _dismiss;
		}
	}

	public IEnumerator Play()
	{
		anim.Play(animIn);
		while (anim.IsPlaying(animIn))
		{
			yield return null;
		}

		anim.Play(animIdle);
		// The flag is cleared here, so a dismissal during the in clip is ignored.
		_dismiss = false;
		while (!_dismiss && anim.IsPlaying(animIdle))
		{
			yield return null;
		}

		anim.Play(animOut);
		while (anim.IsPlaying(animOut))
		{
			yield return null;
		}
	}

	public void OnDismiss()
	{
		_dismiss = true;
	}
}
