using System.IO;
using System.Linq;
using Xunit;

// The data files in Resources/ (written by Resources/make_data.py), read by the game's own readers
// to their last byte.
public class GameDataTests
{
	[Fact]
	public void DataFilesReadToTheirLastByte()
	{
		using (GameSession game = GameSession.NewGame())
		{
			Rpg rpg = game.Rpg;
			foreach (string file in Directory.GetFiles(Path.Combine(TestGame.Resources, "Data")).OrderBy(f => f))
			{
				byte[] bytes = File.ReadAllBytes(file);
				using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
				{
					// A map's Load also reads its two Move files (LoadMapChipInfo, LoadMapChipInfo2).
					Assert.True(file.EndsWith("game.bytes") ? rpg.LoadWorkFile(br) : rpg.Load(br, true), file);
					Assert.Equal(bytes.Length, br.BaseStream.Position);
				}
			}
			// The last read, the town: the 11 x 13 cells the map's view and taps count on.
			Assert.Equal(11, rpg.MapSize.cx);
			Assert.Equal(13, rpg.MapSize.cy);

			// The Move files are read without a check of their end (LoadMapChipInfo skips its
			// last 4096 bytes): their lengths are the ones the readers take.
			string move = Path.Combine(TestGame.Resources, "Move");
			Assert.Equal(4096 + 4 + (4 + "plain.png".Length + 1) + 4 * 4 + 5 * 4 + 1024 + 4096,
				File.ReadAllBytes(Path.Combine(move, "tiles.bytes")).Length);
			Assert.Equal(256 * 4, File.ReadAllBytes(Path.Combine(move, "tiles_up.bytes")).Length);
		}
	}
}
