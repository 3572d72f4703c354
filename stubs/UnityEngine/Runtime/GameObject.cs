// Stand-in for the Unity engine (UnityEngine): GameObject, a named, activatable holder of components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		// An asset (prefab template) or an object still being built by a loader: never active.
		internal bool held;
		internal int sceneHandle;
		public string tag { get; set; } = "Untagged";
		public Scene scene => new Scene(transform.root.gameObject.sceneHandle);

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			held = EngineLoop.holdNew;
			if (held) EngineLoop.built?.Add(this);
			sceneHandle = SceneManager.CurrentHandle;
			// Each object is given a RectTransform, which Cloner casts to when copying; Unity
			// gives a new GameObject a plain Transform.
			var t = new RectTransform();
			t.gameObject = this;
			this.components.Add(t);
			EngineLoop.objects.Add(this);
			foreach (var c in components) AddComponent(c);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && !held && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == selfActive) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) EngineLoop.Wake(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InTree(includeInactive).OfType<T>().ToArray();

		internal IEnumerable<Component> InTree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in components.ToArray()) if (!c.destroyed) yield return c;
			foreach (var ch in transform.children.ToArray())
				foreach (var c in ch.gameObject.InTree(includeInactive)) yield return c;
		}
	}
}
