// Stand-in for Unity's camera, rendering data, audio and animator: plain data plus the camera's screen/world mapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;

		public static Camera main
		{
			get
			{
				var cams = EngineHost.Live<Camera>().Where(c => c.enabled).ToList();
				// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
				// falls back to the first enabled camera.
				return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
			}
		}
		public float aspect => (float)Screen.width / Screen.height;

		float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(l.z), hw = hh * aspect;
			return new Vector3((l.x / hw + 1) * Screen.width / 2, (l.y / hh + 1) * Screen.height / 2, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float hh = HalfHeight(p.z), hw = hh * aspect;
			var l = new Vector3((p.x / Screen.width * 2 - 1) * hw, (p.y / Screen.height * 2 - 1) * hh, p.z);
			return transform.position + transform.rotation * l;
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1;
		public Camera worldCamera;
	}

	public static class RectTransformUtility
	{
		// UI here is screen-space: a RectTransform's world position is in screen pixels, so the camera is not needed.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[NonSerialized] bool instanced;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }
		public Material material
		{
			get { if (!instanced && m_Material != null) { m_Material = new Material(m_Material); m_Material.name += " (Instance)"; instanced = true; } return m_Material; }
			set { m_Material = value; instanced = false; }
		}
		// The stand-in has no meshes: every renderer draws a unit cube around its transform.
		public Bounds bounds => Collider.WorldBox(transform, Vector3.zero, Vector3.one);
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		Shader() { }
		public static Shader Find(string name)
		{
			// Unlike Unity, which gives null for an unknown shader name, any name makes and caches
			// a new shader. The same name always returns the same instance.
			if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
		internal override Object CloneAsset() => new Material(this);
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		Color[] pixels;
		readonly int w, h;
		public Texture2D(int width, int height)
		{
			w = width; h = height;
			pixels = new Color[w * h];
		}
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		internal override Object CloneAsset() { var t = (Texture2D)MemberwiseClone(); t.pixels = GetPixels(); return t; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool mute;
		// What was played and heard: a muted source records nothing.
		[NonSerialized] public readonly List<AudioClip> PlayedClips = new List<AudioClip>();
		public void Play() { if (clip != null && !mute) PlayedClips.Add(clip); }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { if (clip != null && !mute) PlayedClips.Add(clip); }
	}

	public class RuntimeAnimatorController : Object { }

	public enum AvatarIKGoal { LeftHand, RightHand }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		[NonSerialized] readonly Vector3[] ikPos = new Vector3[4];
		[NonSerialized] readonly Quaternion[] ikRot = new Quaternion[4];
		[NonSerialized] readonly float[] ikPosW = new float[4], ikRotW = new float[4];
		public float LookAtWeight { get; private set; }
		public Vector3 LookAtPosition { get; private set; }

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
		/// <summary>
		/// This does nothing. No state is entered and no time is set, unlike Unity, which plays the
		/// named state.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPos[(int)goal] = goalPosition;
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikRot[(int)goal] = goalRotation;
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPosW[(int)goal] = value;
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotW[(int)goal] = value;
		public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPos[(int)goal];
		public Quaternion GetIKRotation(AvatarIKGoal goal) => ikRot[(int)goal];
		public float GetIKPositionWeight(AvatarIKGoal goal) => ikPosW[(int)goal];
		public float GetIKRotationWeight(AvatarIKGoal goal) => ikRotW[(int)goal];
		public void SetLookAtWeight(float weight) => LookAtWeight = weight;
		public void SetLookAtPosition(Vector3 lookAtPosition) => LookAtPosition = lookAtPosition;
	}
}
