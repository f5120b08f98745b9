// Stand-in for UnityEngine.EventSystems: the handler interfaces and event data. There is no
// pointer input; a test calls a handler as the event system would.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public partial class BaseEventData { }

	public partial class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
		public GameObject pointerPress { get; set; }
	}

	public partial class UIBehaviour : MonoBehaviour { }

	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}
}
