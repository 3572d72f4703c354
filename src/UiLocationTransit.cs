/*
 * Location banner that plays in and out clips on an Animator and raises a matching event when each
 * end method is called. The animator stays enabled only between a play call and its end call, and
 * IsAnimation reports exactly that.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UiLocationTransit : MonoBehaviour {

	public event Action onEndInAnimation;
	public event Action onEndOutAnimation;

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Text nameText;

	private int inHash = Animator.StringToHash("InAnimation");
	private int outHash = Animator.StringToHash("OutAnimation");

	public void SetLocationName(string value) {
		nameText.text = value;
	}

	public bool IsAnimation() {
		return animator.enabled;
	}

	public void InAnimation() {
		gameObject.SetActive(true);
		animator.enabled = true;
		// Starts the clip at normalized time 0, and Update(0) applies its first frame at once
		// rather than on the next frame.
		animator.Play(inHash, -1, 0);
		animator.Update(0);
	}

	public void OutAnimation() {
		gameObject.SetActive(true);
		animator.enabled = true;
		animator.Play(outHash, -1, 0);
		animator.Update(0);
	}

	public void OnEndInAnimation() {
		if(onEndInAnimation != null)
			onEndInAnimation();

		animator.enabled = false;

		// Ending the in clip drops the out listeners, and ending the out clip drops the in
		// listeners.
		onEndOutAnimation = null;
	}

	public void OnEndOutAnimation() {
		if(onEndOutAnimation != null)
			onEndOutAnimation();

		gameObject.SetActive(false);
		animator.enabled = false;

		onEndInAnimation = null;
	}
}
