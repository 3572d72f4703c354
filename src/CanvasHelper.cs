/*
 * Assigns the main camera to this object's Canvas on start.
 */
using UnityEngine;

public class CanvasHelper : MonoBehaviour {
	private void Start() {
		GetComponent<Canvas>().worldCamera = Camera.main;
	}
}
