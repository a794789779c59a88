/// <summary>
/// Face names an image file and a cut position; FaceCtr keeps MAX_FACE of them plus a table mapping
/// each face ID to a real slot, the identity until Load replaces it. GetFace and SetFace go through
/// that table, the Real variants index slots directly, and GetFacePos maps a real slot back to the
/// first ID pointing at it.
/// </summary>
public class Face
{
    public string strFileName;  // ファイル名
    public int nPos;            // 切り出し位置

    public Face()
    {
        strFileName = string.Empty;
        nPos = 0;
    }
}


public class FaceCtr
{

    public const int MAX_FACE = 100;           // 最大枠数
    public const int MAX_REGIST_FACE = 10;     // 使用可能枠数

    /// <summary>
    /// Index is the face ID, value the real slot in m_Face.
    /// </summary>
    private int[] m_nFaceID = new int[MAX_FACE];        // 顔ID
    private Face[] m_Face = new Face[MAX_FACE];         // 顔グラ


    //  生成処理   
    public FaceCtr()
    {

        //  初期化する
        Initialize();
    }

    // 初期化する   
    private void Initialize()
    {

        // 顔データを初期化する
        for (int i = 0; i < MAX_FACE; i++)
        {
            m_nFaceID[i] = i;
        }

        for (int i = 0; i < MAX_FACE; i++)
        {
            m_Face[i] = new Face();
        }
    }

    //  Face取得   
    public Face GetFace(int nID)
    {
        C.ASSERT(nID >= 0 && nID < MAX_FACE);

        // Face位置を調べる
        int nPos = m_nFaceID[nID];
        C.ASSERT(nPos >= 0 && nPos < MAX_FACE);

        return m_Face[nPos];
    }

    //  Real Face取得   
    public Face GetRealFace(int nRealID)
    {
        C.ASSERT(nRealID >= 0 && nRealID < MAX_FACE);
        return m_Face[nRealID];
    }

    //  Face設定   
    public void SetFace(int nID, Face face)
    {
        C.ASSERT(nID >= 0 && nID < MAX_FACE);

        // Face位置を調べる
        int nPos = m_nFaceID[nID];
        C.ASSERT(nPos >= 0 && nPos < MAX_FACE);

        // Copies the fields into the stored Face, so the caller's object stays separate from it.
        m_Face[nPos].strFileName = face.strFileName;
        m_Face[nPos].nPos = face.nPos;
    }

    //  Real Face設定   
    public void SetRealFace(int nRealID, Face face)
    {
        C.ASSERT(nRealID >= 0 && nRealID < MAX_FACE);

        m_Face[nRealID].strFileName = face.strFileName;
        m_Face[nRealID].nPos = face.nPos;
    }



    // データをロードする   
    public void Load(System.IO.BinaryReader br)
    {

        // Face ID ロード

        for (int i = 0; i < MAX_FACE; i++)
        {
            // Reads all MAX_FACE mapping entries first, then all MAX_FACE file names; nPos is not
            // read and is reset to 0.
            m_nFaceID[i] = Conv.ReadInt(br);
        }


        // Face ロード

        for (int i = 0; i < MAX_FACE; i++)
        {
            m_Face[i].strFileName = Conv.ReadStr(br);
            m_Face[i].nPos = 0;
        }
    }

    // face ID取得
    public int GetRealFaceID(int nID)
    {
        C.ASSERT(nID >= 0 && nID < MAX_FACE);

        // Face位置を調べる
        int nPos = m_nFaceID[nID];
        C.ASSERT(nPos >= 0 && nPos < MAX_FACE);

        return nPos;
    }

    // face positionを取得
    public int GetFacePos(int nRealID)
    {
        // Reverse lookup: with a table starting 5, 5, real slot 5 gives 0, the first match; -1
        // when no ID points to it.
        for (int i = 0; i < MAX_FACE; i++)
        {
            if (nRealID == m_nFaceID[i])
            {
                return i;
            }
        }
        UnityEngine.Debug.Log("顔番号が見つからなかった！ <FaceCtr.GetFacePos>");
        return -1;
    }


}
