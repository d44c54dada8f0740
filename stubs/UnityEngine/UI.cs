// Stand-in for the Unity engine: UI components (UnityEngine.UI), CanvasGroup and the pointer event
// types (UnityEngine.EventSystems). Nothing is drawn; they hold the state the scripts set and read.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Image : MonoBehaviour
	{
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float matchWidthOrHeight;
	}
}

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
	}
}
