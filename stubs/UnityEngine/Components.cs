// Stand-in for the engine's rendering components and settings (Camera, Light, Renderer family, MeshFilter, Gizmos, RenderSettings, QualitySettings, Handheld): they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	// A camera keeps its settings and projects points for real: perspective from fieldOfView (vertical, degrees)
	// or orthographic from orthographicSize, placed by its transform (or by worldToCameraMatrix once set), sized
	// by rect over the Screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float depth;
		public int cullingMask = -1;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		bool m_HasViewMatrix;
		Matrix4x4 m_ViewMatrix;

		// The first enabled camera whose object is active and tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Component comp in EngineLoop.AllComponents)
				{
					Camera c = comp as Camera;
					if (c == null) continue;
					if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public Rect rect
		{
			get { return m_Rect; }
			set
			{
				float x = Mathf.Clamp01(value.x), y = Mathf.Clamp01(value.y);
				m_Rect = new Rect(x, y, Mathf.Clamp(value.width, 0f, 1f - x), Mathf.Clamp(value.height, 0f, 1f - y));
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
		}
		public int pixelWidth { get { return (int)Math.Round(m_Rect.width * Screen.width); } }
		public int pixelHeight { get { return (int)Math.Round(m_Rect.height * Screen.height); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		// Camera space is right-handed, looking down -Z (as the engine's matrix); once set, it places the camera
		// instead of the transform.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_HasViewMatrix) return m_ViewMatrix;
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { m_ViewMatrix = value; m_HasViewMatrix = true; }
		}

		// World point -> camera local (x right, y up, z forward = depth).
		Vector3 ToView(Vector3 world)
		{
			if (m_HasViewMatrix)
			{
				Vector3 c = m_ViewMatrix.MultiplyPoint(world);
				return new Vector3(c.x, c.y, -c.z);
			}
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 FromView(Vector3 view)
		{
			if (m_HasViewMatrix)
			{
				return m_ViewMatrix.inverse.MultiplyPoint(new Vector3(view.x, view.y, -view.z));
			}
			return transform.position + transform.rotation * view;
		}

		// Half extents of the view at depth 1 (perspective) or at any depth (orthographic).
		void HalfExtents(out float hw, out float hh)
		{
			hh = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			hw = hh * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			float hw, hh;
			HalfExtents(out hw, out hh);
			float sx = hw, sy = hh;
			if (!orthographic)
			{
				if (v.z == 0f) return new Vector3(0.5f, 0.5f, 0f);
				sx *= v.z;
				sy *= v.z;
			}
			return new Vector3(v.x / sx * 0.5f + 0.5f, v.y / sy * 0.5f + 0.5f, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hw, hh;
			HalfExtents(out hw, out hh);
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			float d = orthographic ? 1f : position.z;
			return FromView(new Vector3(nx * hw * d, ny * hh * d, position.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// The ray starts on the near plane and runs away from the camera through the viewport point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir;
			if (orthographic)
			{
				dir = FromView(Vector3.forward) - FromView(Vector3.zero);
			}
			else
			{
				dir = near - FromView(Vector3.zero);
			}
			return new Ray(near, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2,
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public int cullingMask = -1;
		public LightShadows shadows;
		public float shadowStrength = 1f;
		public Rendering.LightShadowResolution shadowResolution = Rendering.LightShadowResolution.FromQualitySettings;
		public float shadowBias = 0.05f;
		public float shadowNormalBias = 0.4f;
		public float shadowNearPlane = 0.2f;
	}

	// A renderer keeps its materials. Reading materials/material gives this renderer its own copies of the
	// shared materials the first time (as the engine does); sharedMaterial(s) are used as they are.
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;
		MaterialPropertyBlock m_Block;

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				m_Instanced = false;
			}
		}

		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++)
					{
						if (m_Materials[i] != null) m_Materials[i] = Material.InstanceOf(m_Materials[i]);
					}
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = true; }
		}

		public Material material
		{
			get
			{
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_Block = properties != null ? properties.Copy() : null;
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (m_Block != null) dest.CopyFrom(m_Block);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		// Reading mesh creates an empty mesh when there is none (as the engine does).
		public Mesh mesh
		{
			get { return m_Mesh ?? (m_Mesh = new Mesh()); }
			set { m_Mesh = value; }
		}
	}

	// Editor-only drawing: the calls are accepted and only the colour is kept.
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	// The engine's stock quality levels (a project may rename them in its settings; none are shipped here).
	public static class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		// Nothing renders here: the level changes nothing.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	// No vibration motor here: a call is only counted.
	public static class Handheld
	{
		public static int vibrateCount { get; private set; }

		public static void Vibrate() { vibrateCount++; }
	}
}

namespace UnityEngine.Rendering
{
	public enum LightShadowResolution
	{
		FromQualitySettings = -1,
		Low = 0,
		Medium = 1,
		High = 2,
		VeryHigh = 3,
	}
}

namespace UnityEngine.SocialPlatforms
{
	// The code only imports this namespace; a namespace exists for the compiler once it holds a type.
	internal static class NamespaceAnchor
	{
	}
}
