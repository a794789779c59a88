using System.IO;
using Xunit;

// The save files (FileController): a user save removes the autosave and keeps a backup.
public class SaveFileTests
{
	[Fact]
	public void UserSaveRemovesTheAutosaveAndKeepsABackup()
	{
		using (GameSession game = new GameSession())
		{
			FileInfo info = new FileInfo();
			Assert.True(FileController.Save(new UserFile(), -2, info));
			Assert.NotNull(FileController.Load<UserFile>(-2));

			Assert.True(FileController.Save(new UserFile(), -1, info));
			Assert.Null(FileController.Load<UserFile>(-2));
			// The backup slot one below info.nID (0), wrapping to 5.
			Assert.True(File.Exists(Path.Combine(game.SaveDir, "data", "backup5")));
		}
	}
}
