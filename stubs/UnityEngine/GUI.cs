// A stand-in for the Unity engine (not Unity's code): the immediate-mode GUI. Nothing is drawn: each
// Label, Button and DrawTexture call is recorded in Engine.GuiCalls.
namespace UnityEngine
{
	public static class GUI
	{
		/// <summary>The tint of what follows; white at the start of each script's OnGUI.</summary>
		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", position, text, style);
		}

		/// <summary>Records the button; never reports a click.</summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("Button", position, text, style);
			return false;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			GuiCall call = new GuiCall();
			call.Kind = "DrawTexture";
			call.Rect = position;
			call.Text = (object)image != null ? image.name : "";
			Engine.AddGuiCall(call);
		}

		static void Record(string kind, Rect position, string text, GUIStyle style)
		{
			GuiCall call = new GuiCall();
			call.Kind = kind;
			call.Rect = position;
			call.Text = text ?? "";
			Engine.AddGuiCall(call);
		}
	}

	public class GUIStyle
	{
		internal const int DefaultFontSize = 14;

		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();

		internal int EffectiveFontSize { get { return fontSize > 0 ? fontSize : DefaultFontSize; } }

		/// <summary>A size from the text: per line, the font size for each wide character and half of it for ASCII; 1.2 font sizes per line.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null && content.text != null ? content.text : "";
			string[] lines = text.Split('\n');
			float size = EffectiveFontSize, width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char ch in line)
				{
					w += ch < 128 ? size * 0.5f : size;
				}
				width = w > width ? w : width;
			}
			return new Vector2(width, size * lines.Length * 1.2f);
		}
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIContent
	{
		internal readonly string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}
}
