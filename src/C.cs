/*
 * Maps a fixed 540×960 game layout onto the device screen and the Unity world, and wraps common
 * setup of SpriteRenderer, GUITexture and Light components. The conversions assume a 9:16 column
 * whose width comes from the screen height, centered horizontally. X positions gain the side
 * offset, while sizes and y are only scaled. It also draws axis-aligned lines into textures and
 * provides a printf-style formatter used by Trace.
 */
using UnityEngine;
using System.Text;

//定数
public class C
{
    //Unity用
    public const float INIT_WIDTH = 540.0f;			//オリジナル画面幅
    /// <summary>
    /// 960, so the layout is 540×960, the same 9:16 ratio as the camera width computed in DeviceX.
    /// </summary>
    public const float INIT_HEIGHT = 480.0f * 2.0f;			//オリジナル画面高さ

    public const int SCREEN_CX = 7;						//横に配置する画像の最大数
    public const int SCREEN_CY = 9;						//縦に配置する画像の最大数

    public const int MAX_SWITCH = 1000;					//スイッチ数
    public const int MAX_LOCAL_SWITCH = 50;				//ローカルスイッチ数
    public const int MAX_REAL_SWITCH = 1000;				//実スイッチ数

    public const int MAP_WIDTH_LIMIT = 256;				//マップ横最大サイズ
    public const int MAP_HEIGHT_LIMIT = 256;				//マップ縦最大サイズ

    public const int MAX_EVENT = 1000;					//イベント数

    public const int MAX_JTEXT = 2000;					//ジャンプテキスト数
    public const int JTEXT_PAGE = 100;					//ジャンプテキストのページ数

    public const int MAX_BKGND = 5;						//背景データ数

    public const int MAX_BASE_CHIP = 100;				//基本マップチップ数
    public const int MAX_CODE = 50;						//追加コード数
    public const int RESERVED_NUM = 100;				//予約数値
    public const int RESERVED_STR = 20;					//予約文字列

    public const int EASY_LV = 42;

    public C()
    {
    }

    public static Sprite GetSprite(Sprite[] sprites, string name)
    {
        // Array.Find returns null when no sprite has the name.
        Sprite ret = System.Array.Find(sprites, sprite => sprite.name.Equals(name));
        return ret;
    }

    //ゲームオブジェクトの初期化
    public static void SetObject(GameObject g, Sprite sprite, float x, float y, int order, bool flag)
    {
        // Adds a SpriteRenderer if the object lacks one, so callers can pass a bare GameObject.
        if (g.GetComponent<SpriteRenderer>() == null)
        {
            g.AddComponent<SpriteRenderer>().sprite = sprite;
        }
        else
        {
            g.GetComponent<SpriteRenderer>().sprite = sprite;
        }

        g.GetComponent<SpriteRenderer>().sortingOrder = order;
        Vector2 ptWorld = (Vector2)g.transform.position;
        ptWorld.x = x;
        ptWorld.y = y;
        // Assigning a Vector2 to the position sets z to 0.
        g.transform.position = ptWorld;

        // The five-argument overload passes false, so objects start hidden.
        g.GetComponent<SpriteRenderer>().enabled = flag;
    }

    public static void SetObject(GameObject g, Sprite sprite, float x, float y, int order)
    {
        SetObject(g, sprite, x, y, order, false);
    }

    //ゲームオブジェクトの座標変更
    public static void SetPosition(GameObject g, float x, float y)
    {
        // As in SetObject, z becomes 0 when the Vector2 is assigned back.
        Vector2 ptWorld = (Vector2)g.transform.position;
        ptWorld.x = x;
        ptWorld.y = y;
        g.transform.position = ptWorld;
    }

    //ゲームオブジェクトの透明度変更
    public static void SetAlpha(GameObject g, float a)
    {
        Color color = g.GetComponent<SpriteRenderer>().color;
        color.a = a;
        g.GetComponent<SpriteRenderer>().color = color;
    }

    public static void SetColor(GameObject g, Color color)
    {
        g.GetComponent<SpriteRenderer>().color = color;
    }

    //ゲームオブジェクトの色変更
    public static void SetLightColor(GameObject g, Color color)
    {
        g.GetComponent<Light>().color = color;
    }

    //ゲームオブジェクトの倍率変更
    public static void SetScale(GameObject g, Vector2 scale)
    {
        // The Vector2 cast sets the z scale to 0.
        g.transform.localScale = (Vector3)scale;
    }

    //GUITextureの初期化
    public static void ReadyGUITexture(GameObject g, Texture2D texture)
    {
        g.GetComponent<GUITexture>().texture = texture;

        // Moves the object to the origin and zeroes its x and y scale, leaving placement and size
        // to the pixelInset set by SetGUITexture.
        Vector3 ptWorld = g.transform.position;
        ptWorld.x = 0.0f;
        ptWorld.y = 0.0f;
        ptWorld.z = 0.0f;
        g.transform.position = ptWorld;

        Vector3 ptScale = g.transform.localScale;
        ptScale.x = 0.0f;
        ptScale.y = 0.0f;
        ptScale.z = 1.0f;
        g.transform.localScale = ptScale;
    }

    //GUITextureの初期化(ファイルから）
    public static void ReadyGUITexture(GameObject g, string str)
    {
        Texture2D texture;

        // Resources.Load returns null when no asset is found at the path; that null is passed on
        // as the texture.
        texture = Resources.Load<Texture2D>(str);
        ReadyGUITexture(g, texture);
    }

    //GUITextureの位置変更
    public static Rect SetGUITexture(GameObject g, RECT rc)
    {
        // Left and right go through DeviceW, which scales without the centering offset DeviceX
        // adds. Top and bottom go through DeviceY.
        RECT temp = new RECT(DeviceW(rc.left), DeviceY(rc.top), DeviceW(rc.right), DeviceY(rc.bottom));

        // pixelInset counts y from the bottom of the screen, so the inset starts at Screen.height
        // minus the device bottom.
        g.GetComponent<GUITexture>().pixelInset = new Rect(temp.left, Screen.height - temp.bottom, temp.Width(), temp.Height());

        Vector2 ptWorld;
        Vector2 ptWorld2;

        // The returned world rectangle runs from the bottom-left corner to the top-right corner of
        // rc.
        ptWorld = C.ConvertWorldPos(new Point(rc.left, rc.bottom));
        ptWorld2 = C.ConvertWorldPos(new Point(rc.right, rc.top));

        return new Rect(ptWorld.x, ptWorld.y, ptWorld2.x - ptWorld.x, ptWorld2.y - ptWorld.y);
    }

    public static void SetGUITexture(GameObject g, Rect rc)
    {
        g.GetComponent<GUITexture>().pixelInset = GetWorldToScreenRect2(rc);
    }

    public static Rect GetWorldToScreenRect(Rect rc)
    {
        // Converts both corners with the main camera and returns screen pixels, with width and
        // height taken as the corner differences.
        Vector2 worldLT = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(rc.x, rc.y));
        Vector2 worldRB = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(rc.x + rc.width, rc.y + rc.height));

        float width = (worldRB.x - worldLT.x);
        float height = (worldRB.y - worldLT.y);

        return new Rect(worldLT.x, worldLT.y, width, height);
    }

    public static Rect GetWorldToScreenRect2(Rect rc)
    {
        Vector2 worldLT = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(rc.x, rc.y));
        Vector2 worldRB = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(rc.x + rc.width, rc.y + rc.height));

        float width = (worldRB.x - worldLT.x);
        float height = (worldRB.y - worldLT.y);

        // Subtracts the side margin beside the 9:16 column. On 1920×1080 the column is 607.5 wide,
        // and the offset is (1920 − 607.5) / 2 = 656.25.
        float cameraWidth = Screen.height * (9f / 16f);
        float offset = (Screen.width - cameraWidth) / 2;

        return new Rect(worldLT.x - offset, worldLT.y, width, height);
    }

    //z座標の設定
    public static void SetZ(GameObject g, float z)
    {
        Vector3 ptWorld = g.transform.position;
        ptWorld.z = z;
        g.transform.position = ptWorld;
    }

    //GUITextureの透明度変更
    public static void SetGUIAlpha(GameObject g, float a)
    {
        Color color = g.GetComponent<GUITexture>().color;
        color.a = a;
        g.GetComponent<GUITexture>().color = color;
    }

    public static void SetGUIColor(GameObject g, Color color)
    {
        g.GetComponent<GUITexture>().color = color;
    }

    //GUI座標の位置を WorldPositionに変換する
    public static Vector2 ConvertWorldPos(int x, int y)
    {
        //デバイス座標に変換
        var dx = DeviceX(x);
        // Converts game units to device pixels measured from the top.
        var dy = DeviceY(y);

        //Unityのスクリーン座標に変換
        dy = Screen.height - dy;

        // ScreenToWorldPoint gets a Vector2, so the screen z is 0. For example, on 1080×1920 the
        // game point (270, 480) becomes device (540, 960), and after the flip it stays 960, the
        // screen center.
        Vector2 ptWorld = (Vector2)Camera.main.ScreenToWorldPoint(new Vector2(dx, dy));

        return ptWorld;
    }

    public static Vector2 ConvertWorldPos(Point point)
    {
        return (ConvertWorldPos(point.x, point.y));
    }

    //ワールド座標に変換し設定する
    public static void ConvertWorldPos(GameObject g, int x, int y)
    {
        var ptWorld = ConvertWorldPos(x, y);

        SetWorldPos(g, ptWorld);
    }

    public static void ConvertWorldPos(GameObject g, Point point)
    {
        ConvertWorldPos(g, point.x, point.y);
    }

    //ワールド座標系を設定
    public static void SetWorldPos(GameObject g, Vector2 ptWorld)
    {
        Vector2 point = (Vector2)g.transform.position;
        point.x = ptWorld.x;
        point.y = ptWorld.y;
        g.transform.position = point;
    }

    //ゲーム座標系の大きさをワールド座標系の大きさに変換
    public static Vector2 ConvertWorldSize(Size size)
    {
        //デバイス座標の大きさに変換
        Size dsize = DeviceSize(size);

        // Measures how much world space the whole screen covers, using its two opposite corners.
        Vector2 ptWorldS = (Vector2)Camera.main.ScreenToWorldPoint(new Vector2(0, 0));
        Vector2 ptWorldE = (Vector2)Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

        //そのデバイス座標の画面がワールド座標系でどれだけの大きさになるか計算
        float width = (ptWorldE.x - ptWorldS.x);
        float height = (ptWorldE.y - ptWorldS.y);

        //画面の大きさに対して図形がどれだけの割合の大きさなのかを計算し、その画面がワールド座標系でどれだけの大きさか計算し、
        //比率を計算する。
        return new Vector2((((float)dsize.cx / (float)Screen.width) * width), (((float)dsize.cy / (float)Screen.height) * height));
    }

    //デバイス座標系の位置をゲーム座標に変換
    public static Point DevicePoint(Point point)
    {
        return new Point(DeviceX(point.x), DeviceY(point.y));
    }

    public static Point DevicePoint(int x, int y)
    {
        return new Point(DeviceX(x), DeviceY(y));
    }

    //デバイス座標系の図形の大きさをゲーム座標に変換
    public static Size DeviceSize(Size size)
    {
        return new Size(DeviceW(size.cx), DeviceH(size.cy));
    }

    //デバイス座標系の矩形をゲーム座標に変換
    public static Rect DeviceRect(int x, int y, int w, int h)
    {
        return new Rect(DeviceX(x), DeviceY(y), DeviceW(w), DeviceH(h));
    }

    public static Rect DeviceRect(RECT rc)
    {
        // Left goes through DeviceX with the side offset. The width and height from rc are only
        // scaled.
        return new Rect(DeviceX(rc.left), DeviceY(rc.top), DeviceW(rc.Width()), DeviceH(rc.Height()));
    }

    //デバイス座標系の矩形をゲーム座標に変換
    public static RECT DeviceRECT(RECT rc)
    {
        // All four edges go through DeviceX or DeviceY, so the right edge also gains the offset.
        return new RECT(DeviceX(rc.left), DeviceY(rc.top), DeviceX(rc.right), DeviceY(rc.bottom));
    }

    public static RECT DeviceRECT(int x, int y, int x2, int y2)
    {
        return new RECT(DeviceX(x), DeviceY(y), DeviceX(x2), DeviceY(y2));
    }

    //デバイス座標系の横座標をゲーム座標に変換
    public static int DeviceX(int x)
    {
        // The column width is derived from the screen height at 9:16, whatever the actual screen
        // width is.
        float widthCamera = (Screen.height * (9f / 16f));

        float magnifWidth = 100.0f / (INIT_WIDTH / widthCamera);
        // Scale is column width / 540, plus the side margin, each truncated separately. On
        // 1080×1920, x = 100 gives 200 with offset 0. On 1920×1080, x = 100 gives 112 + 656 = 768.
        int rex = (int)(x * (magnifWidth / 100.0f)) + (int)((Screen.width - widthCamera) / 2);

        return (rex);
    }

    //デバイス座標系の横幅をゲーム座標に変換
    public static int DeviceW(int w)
    {
        float widthCamera = (Screen.height * (9f / 16f));

        float magnifWidth = 100.0f / (INIT_WIDTH / widthCamera);
        // Same scale as DeviceX without the offset, for sizes.
        int rew = (int)(w * (magnifWidth / 100.0f));

        return (rew);
    }

    //デバイス座標系の縦座標をゲーム座標に変換
    public static int DeviceY(int y)
    {
        // Scale is Screen.height / 960; on 1080 pixels, y = 100 gives 112.
        float magnifHeight = 100.0f / (INIT_HEIGHT / Screen.height);
        int rey = (int)(y * (magnifHeight / 100.0f));

        return (rey);
    }

    //デバイス座標系の縦幅をゲーム座標に変換
    public static int DeviceH(int h)
    {
        return (DeviceY(h));
    }

    //デバイス座標系のフォントサイズをゲーム座標に変換
    public static int DeviceFontSize(int size)
    {
        // Unlike DeviceX, this uses the full screen width, not the 9:16 column.
        float magnifWidth = 100.0f / (INIT_WIDTH / Screen.width);
        float magnifHeight = 100.0f / (INIT_HEIGHT / Screen.height);

        float magnif = 0.0f;
        // Portrait screens scale by height and others by width. On 1080×1920, size 20 becomes 20 ×
        // 200 / 100 = 40.
        if (Screen.width < Screen.height)
        {
            magnif = magnifHeight;
        }
        else
        {
            magnif = magnifWidth;
        }

        int rex = (int)(size * (magnif / 100));

        return (rex);
    }

    //テキストの幅計算
    public static Size GetTextExtent(int nFontSize, string str)
    {
        GUIStyle fontsize = new GUIStyle();
        fontsize.fontSize = nFontSize;
        // CalcSize measures a single line in the style's font; the result is truncated to whole
        // pixels.
        Vector2 text = fontsize.CalcSize(new GUIContent(str));

        return new Size((int)text.x, (int)text.y);
    }

    public static Size GetTextExtent(GUIStyle style, string str)
    {
        Vector2 text = style.CalcSize(new GUIContent(str));

        return new Size((int)text.x, (int)text.y);
    }

    //２Ｄテクスチャー系
    //テクスチャーの塗りつぶし
    public static void Fill(Texture2D texture, Color color)
    {
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                texture.SetPixel(x, y, color);
            }
        }

        // SetPixel only changes the CPU copy; one Apply at the end uploads all the pixels.
        texture.Apply();
    }

    //テクスチャの矩形
    public static void Rectangle(Texture2D texture, RECT rc, Color color, Color color2)
    {
        // Fills with color2, then outlines rc in color.
        Fill(texture, color2);

        Rectangle(texture, rc, color);
    }

    public static void Rectangle(Texture2D texture, RECT rc, Color color)
    {
        // Each edge is inclusive of its end points, so corners are painted twice.
        Line(texture, rc.left, rc.top, rc.right, rc.top, color);
        Line(texture, rc.right, rc.top, rc.right, rc.bottom, color);
        Line(texture, rc.left, rc.bottom, rc.right, rc.bottom, color);
        Line(texture, rc.left, rc.top, rc.left, rc.bottom, color);
    }

    //テクスチャーに線を入れる
    //texture… テクスチャー
    //x      … 横座標
    //y      … 縦座標
    //color  … 線の色
    public static void Line(Texture2D texture, Point point, Point point2, Color color)
    {
        Line(texture, point.x, point.y, point2.x, point2.y, color);
    }

    public static void Line(Texture2D texture, int x, int y, int x2, int y2, Color color)
    {
        //画像からはみ出さないように制限
        if (x >= texture.width)
        {
            x = texture.width - 1;
        }
        if (x2 >= texture.width)
        {
            x2 = texture.width - 1;
        }
        if (y >= texture.height)
        {
            y = texture.height - 1;
        }
        if (y2 >= texture.height)
        {
            y2 = texture.height - 1;
        }

        //x を x、x2 の小さい方にする
        int temp;
        if (x > x2)
        {
            temp = x;
            x = x2;
            x2 = temp;
        }

        //y を y、y2 の小さい方にする
        if (y > y2)
        {
            temp = y;
            y = y2;
            y2 = temp;
        }

        //色付け
        if (x == x2)
        {
            for (int i = y; i <= y2; i++)
            {
                texture.SetPixel(x, i, color);
            }
        }

        if (y == y2)
        {
            for (int i = x; i <= x2; i++)
            {
                texture.SetPixel(i, y, color);
            }
        }

        // Every call uploads the texture, so Rectangle uploads four times.
        texture.Apply();
    }

    //VC++内のASSERTと同様のアサート
    public static void ASSERT(bool flag)
    {
        if (!flag)
        {
            Debug.Log("■■■ ASSERT ERROR！ ■■■");
            // Debug.Break pauses the editor, letting a failed check be inspected in play mode.
            Debug.Break();
        }
    }

    //ログ出力
    public static void Trace(string format, params object[] args)
    {
        Debug.Log(sprintf(format, args));
    }

    /// <summary>
    /// Copies the format character by character. Each % sequence is parsed as flags (#, 0, -,
    /// space, +, each once), then a width, then an optional . and precision, ending at d, f, c, s
    /// or %. Each d, f, c or s conversion takes the next argument in order.
    /// </summary>
    public static string sprintf(string format, params object[] args)
    {
        StringBuilder result = new StringBuilder();
        int argCounter = 0;
        int maxJ = @format.Length;

        for (int j = 0; j < maxJ; j++)
        {
            char appender = @format[j];
            if (appender == '%')
            {
                bool isPrecisionSpecifier = false;
                bool isFormatSpecifier = false;
                bool isSharpSpecifier = false;
                bool isZeroSpecifier = false;
                bool isSpaceSpecifier = false;
                bool isMinusSpecifier = false;
                bool isPlusSpecifier = false;
                string strWidthSpecifier = string.Empty;
                string strPrecisionSpecifier = string.Empty;

                //一文字先読み
                appender = @format[j = j + 1];

                int k = 0;
                while (appender != 'd' && appender != 'f' && appender != 'c' && appender != 's' && appender != '%')
                {
                    // The first character that is not a new flag switches to width mode and is
                    // kept as a width digit. A repeated flag character therefore also counts as
                    // width.
                    if (!isFormatSpecifier)
                    {
                        if (!isSharpSpecifier && appender == '#')
                        {
                            isSharpSpecifier = true;
                        }
                        else if (!isZeroSpecifier && appender == '0')
                        {
                            isZeroSpecifier = true;
                        }
                        else if (!isMinusSpecifier && appender == '-')
                        {
                            isMinusSpecifier = true;
                        }
                        else if (!isSpaceSpecifier && appender == ' ')
                        {
                            isSpaceSpecifier = true;
                        }
                        else if (!isPlusSpecifier && appender == '+')
                        {
                            isPlusSpecifier = true;
                        }
                        else
                        {
                            isFormatSpecifier = true;
                        }
                    }

                    // The dot itself is consumed and not stored. The characters after it go to the
                    // precision.
                    if (!isPrecisionSpecifier && appender == '.')
                    {
                        isFormatSpecifier = true;
                        isPrecisionSpecifier = true;
                        appender = @format[j = j + 1];
                    }
                    else
                    {
                        if (isFormatSpecifier)
                        {
                            if (!isPrecisionSpecifier)
                            {
                                strWidthSpecifier += appender;
                            }
                            else
                            {
                                strPrecisionSpecifier += appender;
                            }
                        }
                        appender = @format[j = j + 1];

                        // Gives up after about a dozen specifier characters and uses whatever
                        // character it stopped on.
                        if (k++ > 10)
                        {
                            break;
                        }
                    }
                }

                switch (appender)
                {
                    case 'd':
                        // The argument must be a boxed int. Digits are formatted without the sign,
                        // so precision padding goes between the sign and the digits. With %.3d, −7
                        // gives "007", then "-007".
                        string formattedInt = System.Math.Abs((int)args[argCounter]).ToString();

                        //0 埋めの指定があるならパディングを行う
                        if (strPrecisionSpecifier != string.Empty)
                        {
                            formattedInt = BetterLeftPad(formattedInt, int.Parse(strPrecisionSpecifier), "0");
                        }

                        if ((int)args[argCounter] < 0)
                        {
                            formattedInt = "-" + formattedInt;
                        }
                        else if (isPlusSpecifier && ((int)args[argCounter] >= 0))
                        {
                            formattedInt = "+" + formattedInt;
                        }

                        //幅指定があるならパディングを行う
                        if (strWidthSpecifier != string.Empty)
                        {
                            if (isMinusSpecifier)
                            {
                                formattedInt = BetterRightPad(formattedInt, int.Parse(strWidthSpecifier));
                            }
                            else if (isZeroSpecifier && strPrecisionSpecifier == string.Empty)
                            {
                                formattedInt = BetterLeftPad(formattedInt, int.Parse(strWidthSpecifier), "0");
                            }
                            else
                            {
                                formattedInt = BetterLeftPad(formattedInt, int.Parse(strWidthSpecifier));
                            }
                        }

                        argCounter++;
                        result.Append(formattedInt);
                        break;
                    case 'f':
                        // Truncates the absolute value to the precision (6 by default) as a
                        // double, then prints it. Trailing zeros are therefore dropped: %.2f with
                        // 2.5 gives "2.5". With %-6.2f, −3.14159 becomes 3.14, then "-3.14", then
                        // "-3.14 ".
                        string formattedDouble = ToFixed(System.Math.Abs(System.Convert.ToDouble(args[argCounter])), strPrecisionSpecifier != string.Empty ? int.Parse(strPrecisionSpecifier) : 6).ToString();
                        if (System.Convert.ToDouble(args[argCounter]) < 0)
                        {
                            formattedDouble = "-" + formattedDouble;
                        }
                        else if (isPlusSpecifier && (System.Convert.ToDouble(args[argCounter]) >= 0))
                        {
                            formattedDouble = "+" + formattedDouble;
                        }
                        // The # flag keeps a decimal point on whole numbers, so 5.0 gives "5.".
                        if (isSharpSpecifier && formattedDouble.IndexOf(".") == -1)
                        {
                            formattedDouble += ".";
                        }

                        //幅指定があるならパディングを行う
                        if (strWidthSpecifier != string.Empty)
                        {
                            if (isMinusSpecifier)
                            {
                                formattedDouble = BetterRightPad(formattedDouble, int.Parse(strWidthSpecifier));
                            }
                            else if (isZeroSpecifier && strPrecisionSpecifier == string.Empty)
                            {
                                formattedDouble = BetterLeftPad(formattedDouble, int.Parse(strWidthSpecifier), "0");
                            }
                            else
                            {
                                formattedDouble = BetterLeftPad(formattedDouble, int.Parse(strWidthSpecifier));
                            }
                        }

                        argCounter++;
                        result.Append(formattedDouble);
                        break;
                    case 'c':
                        // The argument must be a boxed char; the 0 flag and precision are ignored.
                        string formattedChar = ((char)args[argCounter]).ToString();

                        if (strWidthSpecifier != string.Empty)
                        {
                            if (isMinusSpecifier)
                            {
                                formattedChar = BetterRightPad(formattedChar, int.Parse(strWidthSpecifier));
                            }
                            else
                            {
                                formattedChar = BetterLeftPad(formattedChar, int.Parse(strWidthSpecifier));
                            }
                        }

                        argCounter++;
                        result.Append(formattedChar);
                        break;
                    case 's':
                        string formattedString = (string)args[argCounter];

                        if (strPrecisionSpecifier != string.Empty)
                        {
                            // Precision cuts the string to that length; a string shorter than the
                            // precision is kept whole.
                            formattedString = formattedString.Substring(0, System.Math.Min(int.Parse(strPrecisionSpecifier), formattedString.Length));
                        }

                        //幅が指定されてるならパディングを実行
                        if (strWidthSpecifier != string.Empty)
                        {
                            if (isMinusSpecifier)
                            {
                                formattedString = BetterRightPad(formattedString, int.Parse(strWidthSpecifier));
                            }
                            else
                            {
                                formattedString = BetterLeftPad(formattedString, int.Parse(strWidthSpecifier));
                            }
                        }

                        argCounter++;
                        result.Append(formattedString);
                        break;
                    case '%':
                        // %% outputs one percent sign and takes no argument.
                        result.Append("%");
                        break;
                }
            }
            else
            {
                result.Append(appender);
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// 文字列を右詰にして左部にに pad で指定した文字を補って targetLength で指定した長さの文字列を返す。
    /// 元の文字列が targetLength で指定した長さ以上の場合は元の文字列を返す
    /// </summary>
    /// <param name="source">元の文字列</param>
    /// <param name="targetLength">目的の長さ</param>
    /// <param name="padChar">補う文字</param>
    /// <returns>置き換え後の文字列</returns>
    private static string BetterLeftPad(string source, int targetLength, string padChar)
    {
        if (source.Length < targetLength)
        {
            string result = string.Empty;
            // Grows the padding one padChar at a time until padding plus source reaches
            // targetLength. For example, ("42", 5, "0") gives "000" + "42".
            for (; result.Length + source.Length < targetLength; result += padChar)
            {
                ;
            }

            return result + source;
        }
        else
        {
            return source;
        }
    }

    private static string BetterLeftPad(string source, int targetLength)
    {
        return BetterLeftPad(source, targetLength, " ");
    }

    private static string BetterRightPad(string source, int targetLength, string padChar)
    {
        // Appends padChar until the string reaches targetLength; a longer source comes back
        // unchanged.
        for (; source.Length < targetLength; source += padChar)
        {
            ;
        }

        return source;
    }

    private static string BetterRightPad(string source, int targetLength)
    {
        return BetterRightPad(source, targetLength, " ");
    }

    public static double ToFixed(double dValue, int iDigits)
    {
        // Truncates toward zero at iDigits decimals: floor for positive values, ceiling otherwise.
        // For example, 3.14159 with 2 gives floor(314.159) / 100 = 3.14, and −3.149 gives
        // ceiling(−314.9) / 100 = −3.14.
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef : System.Math.Ceiling(dValue * dCoef) / dCoef;
    }
}
