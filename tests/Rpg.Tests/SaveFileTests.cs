using System.IO;
using UnityEngine;
using Xunit;

// The save files: FileController writes them through LitJson and Crypt under persistentDataPath.
public class SaveFileTests
{
	[Fact]
	public void UserSaveReadsBackAndKeepsABackup()
	{
		string dir = Path.Combine(Path.GetTempPath(), "rpg-save-" + System.Guid.NewGuid().ToString("N"));
		Engine.Reset();
		Engine.PersistentDataPath = dir;
		try
		{
			UserFile file = new UserFile();
			file.m_strGuid = "guid-1";
			file.m_strCode[3] = "code";
			file.m_nReserved[7] = 42;
			FileInfo info = new FileInfo();
			info.nID = 0;

			Assert.True(FileController.Save(file, -1, info));
			UserFile read = FileController.Load<UserFile>(-1);

			Assert.Equal("guid-1", read.m_strGuid);
			Assert.Equal("code", read.m_strCode[3]);
			Assert.Equal(42, read.m_nReserved[7]);
			// The stored bytes are encrypted, not the plain JSON.
			Assert.DoesNotContain("guid-1", File.ReadAllText(Path.Combine(dir, "data", "user")));
			// A user save keeps a copy in the backup slot one below info.nID, wrapping to 5.
			Assert.True(File.Exists(Path.Combine(dir, "data", "backup5")));
			Assert.Null(FileController.Load<UserFile>(-2));
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}
}
