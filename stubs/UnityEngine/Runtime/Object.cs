// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (null when destroyed).
using System;
using System.Linq;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal bool destroyed;
		internal int id = ++nextId;
		string objName;
		public virtual string name { get => objName; set => objName = value; }
		internal Object Copy()
		{
			var o = (Object)MemberwiseClone();
			o.id = ++nextId;
			return o;
		}
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override int GetHashCode() => id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj) EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Here the root of any object is moved to the kept scene; Unity applies
			// DontDestroyOnLoad only to root objects and only warns for others.
			if (go) go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyHandle;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
			(T)Cloner.Clone(original, parent, worldPositionStays, null);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		/// <summary>
		/// Only components are searched, so asking for GameObject finds nothing here, unlike Unity.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type) =>
			EngineLoop.AllComponents(true).Where(type.IsInstanceOfType).ToArray<Object>();
	}
}
