// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, Instantiate/Destroy.
#pragma warning disable SYSLIB0050 // Unity's serialization rules are the [Serializable]/[NonSerialized] markers
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public class Object
	{
		[NonSerialized] internal string m_Name = "";
		[NonSerialized] internal bool destroyed;
		public virtual string name { get => m_Name; set => m_Name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineHost.destroyQueue.Add((obj, Time.time)); }
		public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) =>
			EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.comps.Cast<Object>().Prepend(g))
				.Where(type.IsInstanceOfType).ToArray();

		internal virtual Object CloneAsset() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
			// Only Awake is sent to the new behaviours here, whereas Unity's Instantiate also
			// sends OnEnable to each enabled behaviour of an active clone.
			if (root.activeInHierarchy) root.AwakeTree();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name, s.transform is RectTransform);
			g.tag = s.tag; g.layer = s.layer; g.activeSelfField = s.activeSelf;
			map[s] = g; map[s.transform] = g.transform;
			s.transform.CopyTo(g.transform);
			if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
			foreach (var c in s.comps.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g; g.comps.Add(n); map[c] = n; pairs.Add((c, n));
			}
			foreach (var ch in s.transform.children) CloneTree(ch.gameObject, g.transform, map, pairs);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			// Each UnityEvent field gets a fresh, empty event, so listeners stored on the original
			// do not carry over, whereas Unity's Instantiate copies the event's persistent
			// listeners.
			if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate) return v;
			if (v is Array a && a.Rank == 1)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			// Nested copying stops after 7 levels here, and deeper objects are shared by
			// reference, whereas Unity's serializer goes 10 levels deep.
			if (depth < 7 && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
			{
				var n = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true, isPrefab;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			m_Name = name;
			var tr = rect ? new RectTransform() : new Transform();
			tr.go = this; comps.Add(tr);
			EngineHost.objects.Add(this);
		}

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && !isPrefab && activeSelfField && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

		/// <summary>
		/// Only Awake is sent on activation, and coroutines are stopped on deactivation, whereas
		/// Unity's SetActive also sends OnEnable or OnDisable, which this method does not.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (!was && activeInHierarchy) AwakeTree();
			if (was && !activeInHierarchy) foreach (var b in Tree().SelectMany(g => g.comps).OfType<MonoBehaviour>()) b.StopAllCoroutines();
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (var c in transform.children.ToArray()) foreach (var g in c.gameObject.Tree()) yield return g;
		}

		internal void AwakeTree()
		{
			foreach (var g in Tree().ToList())
				if (g.activeInHierarchy) foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) b.DoAwake();
		}

		static bool NeedsRect(Type t) => typeof(UI.Graphic).IsAssignableFrom(t) || typeof(UI.Selectable).IsAssignableFrom(t)
			|| typeof(UI.ScrollRect).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t);

		internal void MakeRect()
		{
			if (transform is RectTransform) return;
			var old = transform; var r = new RectTransform { go = this };
			old.CopyTo(r);
			r.parentT = old.parentT; r.children.AddRange(old.children);
			foreach (var c in r.children) c.parentT = r;
			if (r.parentT != null) r.parentT.children[r.parentT.children.IndexOf(old)] = r;
			comps[0] = r; old.destroyed = true;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform) || NeedsRect(type)) MakeRect();
			if (type == typeof(RectTransform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this; comps.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy) mb.DoAwake();
			return c;
		}

		public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public void SendMessage(string methodName, object value = null)
		{
			bool any = false;
			foreach (var b in comps.OfType<MonoBehaviour>().ToList()) any |= b.Message(methodName, value);
			if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public bool CompareTag(string t) => go.tag == t;
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		/// <summary>
		/// Setting this only changes the flag, whereas in Unity the change also sends OnEnable or
		/// OnDisable to the behaviour.
		/// </summary>
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public static void print(object message) => Debug.Log(message);

		internal void DoAwake() { if (awoken) return; awoken = true; Message("Awake", null); }

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		internal bool HasMessage(string name) => FindMethod(GetType(), name) != null;

		internal object CallMethod(MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(this, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal bool Message(string name, object arg)
		{
			if (destroyed) return false;
			var m = FindMethod(GetType(), name);
			if (m == null) return false;
			if (CallMethod(m, arg) is IEnumerator e) StartCoroutine(e);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started because the game object '" + name + "' is inactive!"); return null; }
			var r = CallMethod(m, value);
			return r is IEnumerator e ? Coroutine.Start(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) { foreach (var c in Coroutine.All(this).Where(c => c.methodName == methodName)) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in Coroutine.All(this)) c.Stop(); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		enum Wait { Frame, Seconds, Fixed, Child, Web }
		internal static readonly List<Coroutine> active = new List<Coroutine>();
		internal IEnumerator routine;
		internal string methodName;
		MonoBehaviour owner;
		Wait wait; int waitFrame; float waitUntil; WWW web; Coroutine waiter;
		internal bool done;

		internal static IEnumerable<Coroutine> All(MonoBehaviour b) => active.Where(c => ReferenceEquals(c.owner, b)).ToList();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			active.Add(c);
			c.Step();
			return c;
		}

		// A coroutine that stops itself (directly or by name) while it runs is not stopped; the scripts rely on this (FlashPiece).
		internal void Stop() { if (inStep) return; done = true; active.Remove(this); }
		bool inStep;

		void Step()
		{
			if (done) return;
			bool more;
			inStep = true;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			inStep = false;
			if (done) return;
			if (!more) { Stop(); var w = waiter; waiter = null; if (w != null) w.Step(); return; }
			object y = routine.Current;
			waitFrame = Time.frameCount;
			wait = Wait.Frame;
			if (y is WaitForSeconds s) { wait = Wait.Seconds; waitUntil = Time.time + s.seconds; }
			else if (y is WaitForFixedUpdate) wait = Wait.Fixed;
			else if (y is WWW w) { wait = Wait.Web; web = w; }
			else if (y is Coroutine c) { if (!c.done) { wait = Wait.Child; c.waiter = this; } }
			else if (y is IEnumerator e) { var ch = Start(owner, e, null); if (ch != null && !ch.done) { wait = Wait.Child; ch.waiter = this; } }
		}

		static bool Alive(Coroutine c) => !c.done && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy;

		internal static void RunFrame()
		{
			foreach (var c in active.ToList())
			{
				if (!Alive(c)) { if (!c.done) c.Stop(); continue; }
				if (c.waitFrame >= Time.frameCount) continue;
				if (c.wait == Wait.Frame || c.wait == Wait.Seconds && Time.time >= c.waitUntil - 1e-5f || c.wait == Wait.Web && c.web.isDone) c.Step();
			}
		}

		internal static void RunFixed()
		{
			foreach (var c in active.ToList()) if (c.wait == Wait.Fixed && Alive(c)) c.Step();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform() { }

		internal virtual void CopyTo(Transform t) { t.lp = lp; t.lr = lr; t.ls = ls; }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			var v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
		}
		public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(t) : t;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform p) => ReferenceEquals(this, p) || parentT != null && parentT.IsChildOf(p);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT) || p != null && p.IsChildOf(this)) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				if (p != null) { var s = p.lossyScale; ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); } else ls = ws;
			}
			if (!was && go.activeInHierarchy) go.AwakeTree();
			if (was && !go.activeInHierarchy) foreach (var b in go.Tree().SelectMany(g => g.comps).OfType<MonoBehaviour>()) b.StopAllCoroutines();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		internal RectTransform() { }
		internal override void CopyTo(Transform t)
		{
			base.CopyTo(t);
			if (t is RectTransform r) { r.anchorMin = anchorMin; r.anchorMax = anchorMax; r.pivot = pivot; r.sizeDelta = sizeDelta; }
		}
		/// <summary>
		/// This is just the x and y of localPosition, whereas Unity measures anchoredPosition from
		/// the anchor reference point, so the two agree only when that point sits on the parent's
		/// pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
		/// <summary>
		/// The size is always sizeDelta in this stub, whereas in Unity sizeDelta equals the rect
		/// size only when the anchors coincide, since stretched anchors add the parent's size.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}
}
