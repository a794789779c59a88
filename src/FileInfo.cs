//-------------------------------------------------------------
//
// ファイル情報構造体
//
//-------------------------------------------------------------
public class FileInfo
{
   	public int		nType;			//  マップ名など
   	public int      nID;			//  データセットのＩＤ
   	public int		nTestID;		//  現在のステータス（開始、終了、鍵穴を開けた、鍵を開けた、宝箱を遺産した、鍵を落とした、復帰ポイント発生）
   	public string[]	strInfo;		//  素材名など

	public FileInfo()
	{
		// -1 marks a type that was never set, while both IDs start at zero.
		nType	= -1;
		nID		= 0;
		nTestID	= 0;
		// Every one of the three slots holds an empty string, so none of them is null.
		strInfo = new string[3];
		for(int i=0; i<3; i++)
			strInfo[i] = string.Empty;
	}
}
