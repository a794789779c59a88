/*
 * Reads and writes encrypted JSON save files and a plain text info file under the data folder of
 * Application.persistentDataPath. Save IDs -1 and -5 map to the user file, -2 and -3 to the auto
 * file, and 0 or more to a numbered test file. A user save also deletes the auto file and writes a
 * backup copy, whose number comes from the info ID that SaveInfo advances.
 */
using UnityEngine;
using System.IO;
using LitJson;

public class FileController
{
	private const string Folder = "data";


	public FileController() {
	}
			
	
	/// <summary>
	/// インフォファイル存在判定
	/// </summary>
    public static bool IsInfoFile()
    {
		
		string file;
		
		// ファイル名のパス生成
		file = Application.persistentDataPath + "/" + Folder +"/info";
		if(File.Exists(file)){
		    return true;
		}
		return false;
	}
	

	/// <summary>
	/// ユーザーファイル判定
	/// </summary>
    public static bool IsUserFile()
    {
		
		string file;
		
		// ファイル名のパス生成
		file = Application.persistentDataPath + "/" + Folder +"/user";
		if(File.Exists(file)){
		    return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// ロード
	/// </summary>
	public static T Load<T>(int nID) where T : class {

		
		string file = string.Empty;
		byte[] bytes = null;
		

		// ユーザーファイル
		if (nID == -1 || nID == -5)
		{
			file = Application.persistentDataPath + "/" + Folder +"/user";
		}
		
		// オートファイル １ 2
		if (nID == -2 || nID == -3)
		{
			file = Application.persistentDataPath + "/" + Folder +"/auto";
		}
		
		// テストファイル
		if (nID >= 0)
		{
			file = Application.persistentDataPath + "/" + Folder +"/test" + nID;
		}

		try
		{
			// A missing or unreadable file raises an IOException and gives null; otherwise the
			// bytes are decrypted with Crypt and deserialized by LitJson.
			bytes = File.ReadAllBytes(file);	//ファイルの読み込み
		}
		catch (IOException)
		{
			return null;
		}
		
		string json = Crypt.Decrypt(bytes);     // 復号化
		return JsonMapper.ToObject<T>(json);	//セーブデータのデシリアライズ

	}
	

	/// <summary>
	/// セーブ
	/// </summary>
	public static bool Save<T>(T data, int nID, FileInfo info) where T : class 
    {
		string file;
		
		// ディレクトリを作成する
		file = Application.persistentDataPath + "/" + Folder;
		// The folder is created first because WriteAllBytes does not create directories.
		if(!Directory.Exists(file)) {
		    Directory.CreateDirectory(file);
		}
		

		// ファイル名を作成する
		
		// ユーザーファイル
		if (nID == -1  || nID == -5)
		{
			file = Application.persistentDataPath + "/" + Folder +"/user";
		}
		
		// オートファイル １ ２
		if (nID == -2 || nID == -3)
		{
			file = Application.persistentDataPath + "/" + Folder +"/auto";
		}
		
		// テストファイル
		if (nID >= 0)
		{
			file = Application.persistentDataPath + "/" + Folder +"/test" + nID;
		}

		
		
		// 形式をJSONとする
		string json = JsonMapper.ToJson(data);
        byte[] bytes = Crypt.Encrypt(json);     // 暗号化

        try
        {
            File.WriteAllBytes(file, bytes);
        }
        catch (System.Exception)
		{
			Debug.Log("ファイル書き込みエラーの例外発生！");
			return false;
		}
		
		
		if (nID == -1  || nID == -5) 
        {
		
			// オートファイルを削除する
			file = Application.persistentDataPath + "/" + Folder +"/auto";
			// With the auto file gone, a later Load with -2 or -3 returns null until a new auto
			// save is written.
			if (File.Exists(file)) {
				File.Delete(file);
			}
			
			int nSetNum = info.nID;
			
			// バックアップする
			nSetNum --;
			
			// Backup number is info.nID minus one, wrapping -1 to 5; e.g. nID 3 writes backup2 and
			// nID 0 writes backup5.
			if (nSetNum < 0)
			{
				nSetNum = 5;
			}
			
			file = Application.persistentDataPath + "/" + Folder +"/backup" + nSetNum;
            try
            {
                File.WriteAllBytes(file, bytes);
            }
            catch (System.Exception)
            {
                Debug.Log("ファイル書き込みエラーの例外発生！");
                return false;
            }
		}
		
		return true;
	}

	/// <summary>
	/// ロード
	/// </summary>
	public static bool LoadInfo(FileInfo info) {
		
		string file;
		string[] lines = null;


        file = Application.persistentDataPath + "/" + Folder +"/info";
		
		try
		{
			lines = File.ReadAllLines(file);
			
			// Only IOException is caught; a short file or a non-number line throws from the index
			// or int.Parse.
			info.nType = int.Parse(lines[0]);
			info.nID = int.Parse(lines[1]);
			info.nTestID = int.Parse(lines[2]);
			
			for (int i = 0; i < 3; i++)
			{
				info.strInfo[i] = lines[3+i];
			}
		}
		catch (IOException)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// セーブ
	/// </summary>
	public static bool SaveInfo(FileInfo info) {
		
		string file;
		
		file = Application.persistentDataPath + "/" + Folder;
		if(!Directory.Exists(file)) {
			Directory.CreateDirectory(file);
		}
		
		
		
		// Six lines in the order LoadInfo reads them: type, ID, test ID and three strings.
		string[] lines = new string[6];
		// The caller's info.nID is advanced before writing and wraps after 10, e.g. 10 becomes 0,
		// so successive saves cycle 0 to 10.
		info.nID ++;
		if(info.nID > 10) 
        {
            info.nID = 0;
		}
		
		lines[0] = info.nType.ToString();
		lines[1] = info.nID.ToString();
		lines[2] = info.nTestID.ToString();
		
		for (int i = 0; i < 3; i++)
		{
			lines[3+i] = info.strInfo[i];
		}
		
        try
        {
            file = Application.persistentDataPath + "/" + Folder +"/info";
            File.WriteAllLines(file, lines);
        }
        catch (System.Exception)
		{
			return false;
		}
		
		return true;
	}
		
	
	
    /// <summary>
    /// テストファイルを削除する
    /// </summary>
    public static void DeleteTest(int nID)
    {
	
		string file;
		file = Application.persistentDataPath + "/" + Folder + "/test" + nID;
		
		// File.Delete does not throw when the file is absent.
		File.Delete(file);
	}
	
	

	/// <summary>
	/// テストファイル存在判定
	/// </summary>
    public static bool IsTestFile(int nID) {
		
		string file = Application.persistentDataPath + "/" + Folder + "/test" + nID;
		if (File.Exists(file))
		{
			return true;
		}
		return false;
	}
		
}
