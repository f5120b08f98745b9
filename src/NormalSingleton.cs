/// <summary>
/// Plain class singleton: Instance makes the one object on first use.
/// </summary>
public class NormalSingleton<T> where T : class, new()
{
	private static T _instance = null;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			return _instance;
		}
	}
}
