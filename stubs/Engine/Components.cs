// Stand-in for the Unity engine's built-in components and input: Input and touches (state the host
// sets), EventSystem, Camera with ScreenPointToRay and projection matrices, Physics.Raycast against box
// colliders, GL, Light, renderers and materials, meshes and textures, Rigidbody (the fixed step applies
// forces and velocity to the position and honours the freeze flags; there is no gravity and no ground)
// and the legacy ParticleEmitter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;
		static bool held, wasHeld, down, up;
		static Touch[] touchState = new Touch[0];

		public static Vector3 mousePosition => mouse;
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static int touchCount => touchState.Length;
		public static Touch GetTouch(int index) { return touchState[index]; }

		/// <summary>Host: the pointer position and whether the left button is held; the down and up edges
		/// show in the next frame.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld) { mouse = position; held = buttonHeld; }

		/// <summary>Host: the touches of the next frames.</summary>
		public static void SetTouches(params Touch[] touches) { touchState = touches; }

		internal static void BeginFrame() { down = held && !wasHeld; up = !held && wasHeld; wasHeld = held; }

		internal static void Reset() { axes.Clear(); mouse = Vector3.zero; held = wasHeld = down = up = false; touchState = new Touch[0]; }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		/// <summary>The nearest enabled, active box collider the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					if (!box.enabled) continue;
					Vector3 o = box.transform.InverseTransformPoint(ray.origin) - box.center;
					Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.transform.InverseTransformPoint(ray.origin);
					if (Slab(o, d, box.size / 2f, out float t) && t <= best)
					{
						best = t;
						found = true;
						hitInfo = new RaycastHit { collider = box, distance = t, point = ray.GetPoint(t) };
					}
				}
			}
			return found;
		}

		static bool Slab(Vector3 o, Vector3 d, Vector3 half, out float hit)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { half.x, half.y, half.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (Math.Abs(os[i]) > hs[i]) { hit = 0f; return false; }
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			hit = Math.Max(near, 0f);
			return near <= far && far >= 0f;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 1f;
		Matrix4x4? customProjection;

		public float aspect => Screen.width / (float)Screen.height;

		public Matrix4x4 projectionMatrix
		{
			get { return customProjection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { customProjection = value; }
		}

		public void ResetProjectionMatrix() { customProjection = null; }

		public void ResetWorldToCameraMatrix() { }

		/// <summary>A ray from the camera through a screen point (pixels, origin bottom-left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = 2f * position.x / Screen.width - 1f, ny = 2f * position.y / Screen.height - 1f;
			if (orthographic)
				return new Ray(transform.position + transform.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f), transform.forward);
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Ray(transform.position, transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f));
		}
	}

	public static class GL
	{
		/// <summary>Whether back-face culling is inverted for the rendering in progress.</summary>
		public static bool revertBackfacing { get; internal set; }

		public static void SetRevertBackfacing(bool revertBackFaces) { revertBackfacing = revertBackFaces; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Mesh : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class Renderer : Behaviour
	{
		Material[] materialArray = new Material[0];

		public Material material
		{
			get { return materialArray.Length > 0 ? materialArray[0] : null; }
			set
			{
				if (materialArray.Length == 0) materialArray = new Material[1];
				materialArray[0] = value;
			}
		}

		/// <summary>A copy: changes reach the renderer only when the array is assigned back.</summary>
		public Material[] materials
		{
			get { return (Material[])materialArray.Clone(); }
			set { materialArray = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationY = 32, FreezeRotationZ = 64
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		Vector3 acceleration;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		/// <summary>The linear part of the force; the stand-in turns nothing.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

		internal void Step(float dt)
		{
			velocity += acceleration * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
			transform.position += velocity * dt;
			acceleration = Vector3.zero;
		}
	}

	public struct Particle
	{
		public Vector3 position;
		public float energy;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		Particle[] particleArray = new Particle[0];

		/// <summary>A copy: changes reach the emitter only when the array is assigned back.</summary>
		public Particle[] particles
		{
			get { return (Particle[])particleArray.Clone(); }
			set { particleArray = (Particle[])value.Clone(); }
		}

		public int particleCount => particleArray.Length;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();

		/// <summary>Host: whether the pointer is over a UI widget.</summary>
		public bool pointerOverGameObject;

		public bool IsPointerOverGameObject() { return pointerOverGameObject; }
	}
}
