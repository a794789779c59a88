/// <summary>
/// ジェネリクスを活用したシングルトンデザインパターン
/// </summary>
/// <typeparam name="T">シングルトン化したいクラス</typeparam>
public class Singleton<T> where T : class, new()
{
	/// <summary>
	/// Singletonのインスタンス
	/// </summary>
	private static T obj;

	/// <summary>
	/// Singletonとして利用する場合に参照するプロパティ
	/// </summary>
	public static T instance
	{
		get
		{
			// T is created on first read, and the same object is returned after that.
			if (obj == null)
			{
				obj = new T();
			}

			return obj;
		}
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	private Singleton()
	{
	}
}
