/*
 * Opens and closes a panel with optional in and out clips and a background blur. isOpen is the
 * logical state and isTransitioning blocks new Open or Close calls while a clip plays. Update
 * clears isTransitioning on the first frame the Animation is not playing, which also ends the wait
 * inside DoClose. A panel with no Animation opens and closes without any transition.
 */
using System.Collections;
using UnityEngine;

public class PopupController : MonoBehaviour
{
	[SerializeField]
	private Animation animation;
	[SerializeField]
	private string animIn;
	[SerializeField]
	private string animOut;
	[SerializeField]
	private BlurController blur;
	[SerializeField]
	private bool _noBlur;
	private bool isTransitioning;
	private bool isOpen;
	public bool IsOpen { get { return isOpen; } }

	private void Start()
	{
		if (blur == null)
		{
			blur = GameObject.FindGameObjectWithTag("blurRoot").GetComponent<BlurController>();
		}
		// The panel starts hidden, and Start looks up the blurRoot-tagged blur only when none is
		// assigned.
		gameObject.SetActive(false);
	}

	public void Open()
	{
		if (!isOpen)
		{
			if (!isTransitioning)
			{
				isOpen = true;
				if (blur != null && !_noBlur)
					blur.Activate();
				gameObject.SetActive(true);
				// Components on this object and its children receive OnEnterMenu each time the
				// panel opens, which is where they refresh their content.
				BroadcastMessage("OnEnterMenu", SendMessageOptions.DontRequireReceiver);
				if (animation != null)
				{
					animation.Play(animIn);
					isTransitioning = true;
				}
			}
		}
	}

	/// <summary>
	/// Skips the out clip and hides at once, even if a transition is running.
	/// </summary>
	public void CloseImmediate()
	{
		isOpen = false;
		if (blur != null)
			blur.Deactivate();
		gameObject.SetActive(false);
	}

	public void Close()
	{
		if (isOpen && !isTransitioning)
		{
			StartCoroutine(DoClose());
		}
	}

	public IEnumerator DoClose()
	{
		if (isOpen)
		{
			isOpen = false;
			if (blur != null)
				blur.Deactivate();
			if (animation != null)
			{
				animation.Play(animOut);
				isTransitioning = true;
				while (isTransitioning)
					yield return null;
			}
			gameObject.SetActive(false);
		}
	}

    private void Update()
    {
		if (animation != null && !animation.isPlaying)
		{
			isTransitioning = false;
		}
    }
}
