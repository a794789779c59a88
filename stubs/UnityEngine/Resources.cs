// A stand-in for the Unity engine (not Unity's code): Resources and the assets it gives. TextAssets
// are read from <ResourcesPath>/<path>.bytes; art and sound are blank placeholders named in
// <ResourcesPath>/placeholders.txt; prefabs come from the builders the host registered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load<Object>(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			foreach (Object asset in Assets.At(path))
			{
				if (asset is T found)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>All assets of that type at the path (a sprite sheet's slices in order), or an empty array.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> all = new List<T>();
			foreach (Object asset in Assets.At(path))
			{
				if (asset is T found)
				{
					all.Add(found);
				}
			}
			return all.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unity's UnloadUnusedAssets finishes over later frames. This stub unloads nothing and
			// returns an operation that is already finished, with progress 1 and isDone true.
			AsyncOperation op = new AsyncOperation();
			op.progress = 1f;
			op.isDone = true;
			return op;
		}
	}

	// The assets of each path, made once and kept: the main asset first (prefab, texture, clip or
	// text), then a sprite sheet's slices.
	internal static class Assets
	{
		static readonly Dictionary<string, Object[]> cache = new Dictionary<string, Object[]>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, string[]> placeholders;

		internal static void Clear()
		{
			cache.Clear();
			placeholders = null;
		}

		internal static Object[] At(string path)
		{
			if (path == null)
			{
				return new Object[0];
			}
			if (cache.TryGetValue(path, out Object[] assets))
			{
				return assets;
			}
			assets = Make(path);
			cache[path] = assets;
			return assets;
		}

		static Object[] Make(string path)
		{
			if (Engine.prefabBuilders.TryGetValue(path, out Func<GameObject> build))
			{
				GameObject prefab = Engine.BuildPrefab(build);
				return prefab == null ? new Object[0] : new Object[] { prefab };
			}
			if (Placeholders().TryGetValue(path, out string[] f))
			{
				return MakePlaceholder(f);
			}
			string file = Path.Combine(Engine.ResourcesPath, path + ".bytes");
			if (File.Exists(file))
			{
				TextAsset text = new TextAsset(File.ReadAllBytes(file));
				text.name = LastPart(path);
				return new Object[] { text };
			}
			return new Object[0];
		}

		static string LastPart(string path)
		{
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		// sprite PATH SLICES WIDTH HEIGHT PPU [PIVOT] | texture PATH WIDTH HEIGHT | audio PATH [SECONDS]
		static Object[] MakePlaceholder(string[] f)
		{
			string name = LastPart(f[1]);
			switch (f[0])
			{
				case "sprite":
				{
					int slices = Int(f, 2), width = Int(f, 3), height = Int(f, 4);
					float ppu = Float(f, 5);
					string pivot = f.Length > 6 ? f[6] : "center";
					Texture2D sheet = new Texture2D(width * slices, height);
					sheet.name = name;
					Vector2 pivotAt;
					switch (pivot)
					{
						case "center": pivotAt = new Vector2(0.5f, 0.5f); break;
						case "topleft": pivotAt = new Vector2(0f, 1f); break;
						case "bottomleft": pivotAt = new Vector2(0f, 0f); break;
						default: throw new FormatException("placeholders.txt: unknown pivot '" + pivot + "' for " + f[1]);
					}
					Object[] assets = new Object[slices + 1];
					assets[0] = sheet;
					for (int i = 0; i < slices; i++)
					{
						Sprite sprite = Sprite.Create(sheet, new Rect(i * width, 0, width, height), pivotAt, ppu);
						sprite.name = name + "_" + i;
						assets[i + 1] = sprite;
					}
					return assets;
				}
				case "texture":
				{
					Texture2D texture = new Texture2D(Int(f, 2), Int(f, 3));
					texture.name = name;
					return new Object[] { texture };
				}
				default:    // audio
				{
					AudioClip clip = new AudioClip();
					clip.name = name;
					clip.length = f.Length > 2 ? Float(f, 2) : 0f;
					return new Object[] { clip };
				}
			}
		}

		static int Int(string[] f, int i)
		{
			return int.Parse(Field(f, i), CultureInfo.InvariantCulture);
		}

		static float Float(string[] f, int i)
		{
			return float.Parse(Field(f, i), CultureInfo.InvariantCulture);
		}

		static string Field(string[] f, int i)
		{
			if (i >= f.Length)
			{
				throw new FormatException("placeholders.txt: too few fields for " + f[1]);
			}
			return f[i];
		}

		static Dictionary<string, string[]> Placeholders()
		{
			if (placeholders != null)
			{
				return placeholders;
			}
			placeholders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
			string file = Path.Combine(Engine.ResourcesPath, "placeholders.txt");
			if (!File.Exists(file))
			{
				return placeholders;
			}
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length < 2 || (f[0] != "sprite" && f[0] != "texture" && f[0] != "audio"))
				{
					throw new FormatException("placeholders.txt: cannot read the line '" + line + "'");
				}
				placeholders[f[1]] = f;
			}
			return placeholders;
		}
	}

	public class Sprite : Object
	{
		Bounds spriteBounds;
		Rect rect;

		internal Sprite()
		{
		}

		public Bounds bounds { get { return spriteBounds; } }

		/// <summary>The sprite's rect in its texture, in pixels.</summary>
		public Rect textureRect { get { return rect; } }

		/// <summary>A sprite of that rect of the texture; pivot in 0..1 of the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if ((object)texture == null)
			{
				throw new ArgumentNullException("texture");
			}
			Sprite sprite = new Sprite();
			sprite.name = texture.name;
			sprite.rect = rect;
			float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit;
			sprite.spriteBounds = new Bounds(new Vector3((0.5f - pivot.x) * w, (0.5f - pivot.y) * h, 0f), new Vector3(w, h, 0f));
			return sprite;
		}
	}

	public class Texture : Object
	{
		internal int textureWidth, textureHeight;

		internal Texture()
		{
		}

		public int width { get { return textureWidth; } }
		public int height { get { return textureHeight; } }
	}

	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
		}

		/// <summary>
		/// The format and mipmap arguments are ignored here. Unity gives the texture that pixel
		/// format and mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		/// <summary>
		/// SetPixel and Apply have empty bodies in this stub, so no pixel is stored or uploaded. In
		/// Unity, SetPixel writes into the texture's pixel data and Apply sends it to the GPU.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] content;

		internal TextAsset(byte[] content)
		{
			this.content = content;
		}

		/// <summary>A copy of the file's bytes.</summary>
		public byte[] bytes { get { return (byte[])content.Clone(); } }
	}

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Unity's AudioClip.length is a public read-only property. Here it is an internal field
		/// that the placeholder list fills.
		/// </summary>
		internal float length;      // seconds; 0 when the list gives none

		internal AudioClip()
		{
		}
	}
}
