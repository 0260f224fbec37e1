// Stand-in for Unity's rendering components and Mesh. There is no renderer here: each keeps what the code sets.
using System;

namespace UnityEngine {

	public class Mesh : Object {
		/// <summary>
		/// These arrays are stored and handed back as they are, so editing one in place changes the
		/// mesh here; Unity's getters return copies that must be set back.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout) {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
		}

		/// <summary>
		/// Does nothing in this stub; Unity's RecalculateBounds recomputes the mesh bounds from its
		/// vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class Renderer : Component {
		[field: SerializeField] public bool enabled { get; set; } = true;
	}

	public sealed class MeshFilter : Component {
		[field: SerializeField] public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Returns the shared mesh itself; Unity's mesh getter first replaces the shared mesh with
		/// a copy and returns that copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer {
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	/// <summary>Keeps the line's settings and points (SetColors/SetWidth/SetVertexCount are Unity 5's forms).</summary>
	public sealed class LineRenderer : Renderer {
		[field: SerializeField] public bool useWorldSpace { get; set; } = true;
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public Color endColor { get; set; } = Color.white;
		[field: SerializeField] public float startWidth { get; set; } = 1;
		[field: SerializeField] public float endWidth { get; set; } = 1;
		[SerializeField] Vector3[] points = new Vector3[0];

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { Array.Resize(ref points, count); }
		public int positionCount { get { return points.Length; } set { SetVertexCount(value); } }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) => points[index];
	}

	public sealed class Light : Behaviour {
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	public sealed class Camera : Behaviour {
		[field: SerializeField] public float fieldOfView { get; set; } = 60;
		[field: SerializeField] public float orthographicSize { get; set; } = 5;
		[field: SerializeField] public bool orthographic { get; set; }

		/// <summary>The first active camera tagged "MainCamera", or null.</summary>
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.tag == "MainCamera" && c.enabled) return c;
				return null;
			}
		}
	}

	/// <summary>
	/// Plays a state as one clip of clipLength seconds, advanced each frame by deltaTime * speed; at its end the
	/// clip's end event "Finished" goes to the object's scripts, as an animation event does.
	/// </summary>
	public sealed class Animator : Behaviour {
		[field: SerializeField] public float speed { get; set; } = 1;
		public float clipLength = 1;
		public string currentState { get; private set; }
		float time;
		bool playing;

		public void Play(string stateName) {
			currentState = stateName;
			time = 0;
			playing = true;
		}

		internal void Advance(float deltaTime) {
			if (!playing || !isActiveAndEnabled) return;
			time += deltaTime * speed;
			if (time < clipLength) return;
			playing = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) Lifecycle.Send(mb, "Finished");
		}
	}
}
