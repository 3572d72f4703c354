// Stand-in for the NativeShare plug-in: keeps and logs what is shared.
using UnityEngine;

public class NativeShare
{
	// For tests: the last share.
	public static NativeShare LastShared;
	public string Text, Title;

	public NativeShare SetText(string text) { Text = text; return this; }
	public NativeShare SetTitle(string title) { Title = title; return this; }

	public void Share()
	{
		Debug.Log($"NativeShare stand-in: {Title}: {Text}");
		LastShared = this;
	}
}
