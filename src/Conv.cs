/*
 * Static readers that turn fields of a little-endian binary stream into values. Most reads take
 * four bytes; ReadByte takes one and ReadDouble takes eight.
 */
using System.IO;
using System.Text;

public class Conv
{
	// int型
	public static int ReadInt( BinaryReader br ) {
		return br.ReadInt32( );
	}
	// byte型
	public static int ReadByte( BinaryReader br ) {
		// Reads one signed byte, so stored values 128 to 255 come back as -128 to -1.
		return br.ReadSByte();
	}
	// float型
	public static float ReadFloat( BinaryReader br ) {
		return br.ReadSingle( );
	}
	// double型
	public static double ReadDouble( BinaryReader br ) {
		return br.ReadDouble( );
	}
	// bool型
	public static bool ReadBool( BinaryReader br ) {
		int nValue = br.ReadInt32( );
		bool ret = ( nValue == 0 ? false : true );
		return ret;
	}
	// 座標系の変換
	public static Point ReadPoint( BinaryReader br ) {
		int x = br.ReadInt32( );
		int y = br.ReadInt32( );
		return new Point( x, y );
	}
	// 広さを変換
	public static Size ReadSize( BinaryReader br ) {
		int x = br.ReadInt32( );
		int y = br.ReadInt32( );
		return new Size( x, y );
	}
	// 矩形を変換
	public static RECT ReadRect( BinaryReader br ) {
		int l = br.ReadInt32( );
		int t = br.ReadInt32( );
		int r = br.ReadInt32( );
		int b = br.ReadInt32( );
		return new RECT( l, t, r, b );
	}
	// 色を変換
	public static COLOR ReadColor( BinaryReader br ) {
		uint data = br.ReadUInt32( );
		COLOR clr = new COLOR( );
		clr.SetValue( data );
		// Alpha is forced to fully opaque, whatever SetValue produced.
		clr.a = 255;
		return clr;
	}
	// 文字列
	public static string ReadStr( BinaryReader br ) {
		// The stored length counts a trailing byte that is read and dropped: length 4 reads three
		// payload bytes and skips one, length 1 gives an empty string, and zero or negative reads
		// nothing more. A payload of a single zero byte also gives an empty string, and one
		// trailing null character after UTF-8 decoding is trimmed.
		int nLength = br.ReadInt32( );
		byte[] bytes = null;
		if ( nLength >= 1 ) {
			if ( nLength >= 2 ) {
				bytes = br.ReadBytes( nLength - 1 );
			}
			br.ReadByte( );
		}
		if ( bytes != null ) {
			if ( bytes.Length == 1 && bytes[ 0 ] == (byte)0 ) {
				return "";
			}
			string str = System.Text.Encoding.UTF8.GetString( bytes );
			if ( str[ str.Length - 1 ] == '\0' ) {
				str = str.Substring( 0, str.Length - 1 );
			}
			return str;
		}
		return "";
	}
	// 文字列
	public static string ReadStr( BinaryReader br, int nLen ) {
		// Decodes the same way, but the caller gives the length instead of it being read from the
		// stream.
		byte[] bytes = null;
		int nLength = nLen;
		if ( nLength >= 1 ) {
			if ( nLength >= 2 ) {
				bytes = br.ReadBytes( nLength - 1 );
			}
			br.ReadByte( );
		}
		if ( bytes != null ) {
			if ( bytes.Length == 1 && bytes[ 0 ] == (byte)0 ) {
				return "";
			}
			string str = System.Text.Encoding.UTF8.GetString( bytes );
			if ( str[ str.Length - 1 ] == '\0' ) {
				str = str.Substring( 0, str.Length - 1 );
			}
			return str;
		}
		return "";
	}
}
