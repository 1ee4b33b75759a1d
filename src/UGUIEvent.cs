/*
 * Turns left-button pointer and drag callbacks from the Unity event system into C# events. Every
 * handler ignores other buttons. A click is raised on pointer up only if no drag began after the
 * last pointer down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UGUIEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	/// <summary>
	/// Pointer down resets this flag and drag begin sets it. It decides whether pointer up also
	/// counts as a click.
	/// </summary>
	private bool mIsMoved = false;
	public event System.Action<PointerEventData > onBeginDrag;
	public event System.Action<PointerEventData > onDrag;
	public event System.Action<PointerEventData > onEndDrag;
	public event System.Action<PointerEventData > onClick;
	public event System.Action<PointerEventData > onPointerDown;
	public event System.Action<PointerEventData > onPointerUp;
	/// <summary>
	/// Works like onPointerDown but also passes this component, so one listener can tell which of
	/// several objects was pressed.
	/// </summary>
	public event System.Action<PointerEventData, UGUIEvent> onPointerDownWithSender;

	public void OnBeginDrag(PointerEventData eventData) {
		if( eventData.button != PointerEventData.InputButton.Left ) {
			return;
		}
		mIsMoved = true;
		if (onBeginDrag != null) {
			onBeginDrag (eventData);
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if(eventData.button != PointerEventData.InputButton.Left) {
			return;
		}
		if (onDrag != null) {
			onDrag (eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left) {
			return;
		}
		if (onEndDrag != null) {
			onEndDrag (eventData);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if( eventData.button != PointerEventData.InputButton.Left ) {
			return;
		}
		mIsMoved = false;
				
		if(onPointerDown != null) {
			onPointerDown(eventData);
		}
		if (onPointerDownWithSender != null) {
			onPointerDownWithSender (eventData, this);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left) {
			return;
		}
        if (onPointerUp != null) {
			onPointerUp(eventData);
		}
		// Raised after onPointerUp. For example, pressing, dragging and releasing raises
		// onPointerUp but no onClick.
		if(!mIsMoved && onClick != null) {
			onClick(eventData);
		}
	}
}
