// Stand-in for the Unity engine's pointer events, which the host raises (written from the callers, not the engine's code).
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

public class BaseEventData { }
/// <summary>
/// This has no constructor arguments here, while Unity's PointerEventData constructor takes an
/// EventSystem.
/// </summary>
public class PointerEventData : BaseEventData
{
    public enum InputButton { Left, Right, Middle }
    public InputButton button;
    public Vector2 delta, position;
    public GameObject pointerEnter, pointerPress;
    public int pointerId;
}
