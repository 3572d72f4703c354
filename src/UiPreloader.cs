/*
 * Full-screen fade. A coroutine moves an image colour toward inColor on InAnimation and back to
 * outColor on OutAnimation, and each fade fires its own one-shot end event. Starting either fade
 * stops the one in progress, and the out fade deactivates the object when it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UiPreloader : MonoBehaviour {

	public event Action onEndInAnimation;
	public event Action onEndOutAnimation;

	[SerializeField]
	private Image image;

	[SerializeField]
	private Color inColor;
	[SerializeField]
	private Color outColor;

	[SerializeField]
	private float speed;

	private Coroutine animationCoroutine;

	private void Awake() {
		// Starts hidden. Both animation calls activate the object first, which coroutines need in
		// order to start.
		gameObject.SetActive(false);
	}

	public bool IsAnimation() {
		return animationCoroutine != null;
	}

	public bool IsActive() {
		return gameObject.activeSelf;
	}

	public void InAnimation() {
		gameObject.SetActive(true);

		// 도중에 Out 애니메이션이 호출됐을 경우, 다시 In 해줘야함
		if(animationCoroutine != null) {
			StopCoroutine(animationCoroutine);
		}

		animationCoroutine = StartCoroutine(StartInAnimation());
	}

	public void OutAnimation() {
		gameObject.SetActive(true);

		// 도중에 In 애니메이션이 호출됐을 경우, 다시 Out 해줘야함
		if(animationCoroutine != null) {
			StopCoroutine(animationCoroutine);
		}

		animationCoroutine = StartCoroutine(StartOutAnimation());
	}

	private IEnumerator StartInAnimation() {
		float factor = 0;

		while(factor < 1) {
			// Steps by fixedDeltaTime once per rendered frame: a speed of 2 takes about 25 frames
			// at the 0.02 default. Color.Lerp clamps, so a last step past 1 lands exactly on the
			// target colour.
			factor += speed * Time.fixedDeltaTime;

			image.color = Color.Lerp(outColor, inColor, factor);

			yield return null;
		}

		animationCoroutine = null;

		if(onEndInAnimation != null)
			onEndInAnimation();
        
		// Listeners are cleared after firing, so subscribers must register again for each fade.
		onEndInAnimation = null;
	}

	private IEnumerator StartOutAnimation() {
		float factor = 0;

		while(factor < 1) {
			factor += speed * Time.fixedDeltaTime;

			image.color = Color.Lerp(inColor, outColor, factor);

			yield return null;
		}

		animationCoroutine = null;

		if(onEndOutAnimation != null)
			onEndOutAnimation();

		onEndOutAnimation = null;
		gameObject.SetActive(false);
	}
}
