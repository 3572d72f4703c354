// Stand-in for the Unity engine (UnityEngine.UI): interactive controls with working events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Controls keep their state and raise their events at once; ActivateInputField marks the field
	/// focused immediately, where Unity focuses it on a later frame.
	/// </summary>
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (notify) onValueChanged.Invoke(value);
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = "";
		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (textComponent) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
		public int characterLimit { get; set; }
		public Text textComponent { get; set; }
		public bool isFocused { get; private set; }
		public void ActivateInputField() => isFocused = true;
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 position = new Vector2(0, 1);
		public Vector2 normalizedPosition
		{
			get => position;
			set { if (position == value) return; position = value; onValueChanged.Invoke(value); }
		}
		public float verticalNormalizedPosition { get => position.y; set => normalizedPosition = new Vector2(position.x, value); }
	}
}
