using UnityEngine;

// Custom 에셋을 쉽게 만들 수 있도록 하는 제네릭 클래스
// 자식 클래스명을 넘겨주면 해당 인스턴스를 전역적으로 접근할 수 있게된다
// 화면에 표시되지 않는 데이터를 배치할 때
public class CustomAsset<T> : ScriptableObject where T : ScriptableObject
{
	private static T _instance = null;
	
	public static T Instance 
	{
		get 
		{
			if(_instance == null)
			{
				_instance = Resources.Load<T>(SUtil.Format("CustomAsset/{0}", typeof(T).ToString()));    
			}
			return _instance;
		}
	}
}
