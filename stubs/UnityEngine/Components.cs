// A stand-in for the Unity engine (not Unity's code): the engine's components. Renderers, lights,
// particles and rigidbodies hold their values and draw or simulate nothing; the camera converts
// between screen and world; 2D colliders hit-test points; AudioSource records what it plays.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		/// <summary>The first enabled camera on an active object, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.cameras)
				{
					if (!c.destroyed && c.enabled && c.owner.activeInHierarchy)
					{
						return c;
					}
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>Screen pixels (origin bottom-left; z = distance in front of the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float u = UnitsPerPixel;
			return new Vector3(c.x + (position.x - Screen.width * 0.5f) * u, c.y + (position.y - Screen.height * 0.5f) * u, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float u = UnitsPerPixel;
			return new Vector3(Screen.width * 0.5f + (position.x - c.x) / u, Screen.height * 0.5f + (position.y - c.y) / u, position.z - c.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		internal virtual bool Contains(Vector2 point) { return false; }

		// The point in the collider's 2D frame: position, rotation about z and scale of the
		// transform undone, as 2D physics sees the transform.
		internal Vector2 ToLocal(Vector2 point, out Vector2 scale)
		{
			Transform t = transform;
			Vector3 p = t.position;
			Vector3 s = t.lossyScale;
			scale = new Vector2(s.x, s.y);
			double a = -Quaternion.ToEuler(t.rotation).z * Math.PI / 180.0;
			double dx = point.x - p.x, dy = point.y - p.y;
			double lx = dx * Math.Cos(a) - dy * Math.Sin(a);
			double ly = dx * Math.Sin(a) + dy * Math.Cos(a);
			return new Vector2(s.x == 0f ? float.NaN : (float)(lx / s.x), s.y == 0f ? float.NaN : (float)(ly / s.y));
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override bool Contains(Vector2 point)
		{
			Vector2 p = ToLocal(point, out _);
			Vector2 o = offset, s = size;
			return Math.Abs(p.x - o.x) <= Math.Abs(s.x) * 0.5f && Math.Abs(p.y - o.y) <= Math.Abs(s.y) * 0.5f;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		// The circle stays round: its radius scales by the larger of the x and y scales.
		internal override bool Contains(Vector2 point)
		{
			Transform t = transform;
			Vector3 p = t.position;
			Vector3 s = t.lossyScale;
			double a = Quaternion.ToEuler(t.rotation).z * Math.PI / 180.0;
			double ox = offset.x * s.x, oy = offset.y * s.y;
			double cx = p.x + ox * Math.Cos(a) - oy * Math.Sin(a);
			double cy = p.y + ox * Math.Sin(a) + oy * Math.Cos(a);
			double r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			double dx = point.x - cx, dy = point.y - cy;
			return dx * dx + dy * dy <= r * r;
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		/// <summary>The outline, in the object's local units (before offset).</summary>
		public Vector2[] points { get; set; } = new Vector2[0];

		internal override bool Contains(Vector2 point)
		{
			Vector2 p = ToLocal(point, out _);
			float x = p.x - offset.x, y = p.y - offset.y;
			Vector2[] v = points;
			if (v == null || v.Length < 3)
			{
				return false;
			}
			bool inside = false;
			for (int i = 0, j = v.Length - 1; i < v.Length; j = i++)
			{
				if ((v[i].y > y) != (v[j].y > y) && x < (v[j].x - v[i].x) * (y - v[i].y) / (v[j].y - v[i].y) + v[i].x)
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class SphereCollider : Collider
	{
	}

	/// <summary>Holds its values; simulates nothing (forces are dropped, nothing moves).</summary>
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float gravityScale { get; set; } = 1f;

		public void AddForce(Vector2 f)
		{
		}

		// A sleeping body has no velocity.
		public void Sleep()
		{
			velocity = new Vector2(0f, 0f);
			angularVelocity = 0f;
		}

		public void WakeUp()
		{
		}
	}

	/// <summary>Alive from Play until Stop or Clear; shows nothing.</summary>
	public sealed class ParticleSystem : Component
	{
		bool alive;

		public void Play() { alive = true; }
		public void Stop() { alive = false; }
		public void Clear() { alive = false; }
		public bool IsAlive() { return alive; }
	}

	/// <summary>Plays no sound; records in the journal what it plays.</summary>
	public sealed class AudioSource : Behaviour
	{
		bool playing, paused;
		float position;         // seconds played before the last start or resume
		float resumedAt;        // game time of the last start or resume

		public float volume { get; set; } = 1f;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		string Volume { get { return volume.ToString("0.###", CultureInfo.InvariantCulture); } }

		public void PlayOneShot(AudioClip clip)
		{
			if ((object)clip != null)
			{
				Engine.Log("play: " + clip.name + " volume " + Volume);
			}
		}

		/// <summary>Plays the clip from its beginning.</summary>
		public void Play()
		{
			if ((object)clip == null)
			{
				return;
			}
			playing = true;
			paused = false;
			position = 0f;
			resumedAt = Engine.Time;
			Engine.Log("play: " + clip.name + " volume " + Volume + (loop ? " loop" : ""));
		}

		public void Pause()
		{
			if (!isPlaying)
			{
				return;
			}
			position += Engine.Time - resumedAt;
			paused = true;
			Engine.Log("pause: " + clip.name);
		}

		public void UnPause()
		{
			if (!playing || !paused)
			{
				return;
			}
			paused = false;
			resumedAt = Engine.Time;
			Engine.Log("play: " + clip.name + " volume " + Volume + " resume");
		}

		public void Stop()
		{
			if (!playing)
			{
				return;
			}
			playing = paused = false;
			Engine.Log("stop: " + ((object)clip != null ? clip.name : ""));
		}

		/// <summary>Playing and not paused; a clip that does not loop ends after its length (when the list gives one).</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || (object)clip == null)
				{
					return false;
				}
				if (!loop && clip.length > 0f && position + Engine.Time - resumedAt >= clip.length)
				{
					return false;
				}
				return true;
			}
		}
	}

	public sealed class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
	}
}
