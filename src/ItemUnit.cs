/// <summary>
/// Shared by owned-item and equipment slots. CharaCtr copies all three fields between the live data
/// and the save data.
/// </summary>
public class ItemUnit {
	public int		nID;		// ON=3F これがないとアイテムはなし
	public int		nNum;		// アイテム数
	public int		nPlus;		// 装備専用

	public ItemUnit( ) {
		nID = 0;
		nNum = 0;
		nPlus = 0;
	}
}
