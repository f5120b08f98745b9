/// <summary>
/// Calls the roulette board's TrigerPin when any collider enters the trigger and again when it
/// exits.
/// </summary>
public class ArrowTriger : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private RouletteBoard roulettePopup;

	private void OnTriggerEnter(UnityEngine.Collider col)
	{
		roulettePopup.TrigerPin();
	}

	private void OnTriggerExit(UnityEngine.Collider col)
	{
		roulettePopup.TrigerPin();
	}
}
