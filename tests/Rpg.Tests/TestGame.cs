using System.IO;

// Where the tests find the game's Resources.
static class TestGame
{
	public static readonly string Resources = Path.Combine(Host.FindRoot(), "Resources");
}
