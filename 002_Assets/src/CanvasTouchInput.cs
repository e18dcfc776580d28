/*
 * Forwards canvas drag and click events to UIController, and forwards a click only while no drag
 * is flagged; each drag event sets that flag and drag end clears it.
 */
using UnityEngine;
using Radiant.Boxes.Ingame;
using UnityEngine.EventSystems;

public class CanvasTouchInput : MonoBehaviour, IPointerClickHandler, IEndDragHandler, IDragHandler
{
  bool IsDragging;

  public void OnDrag(PointerEventData eventData)
  {
    IsDragging = true;
    UIController.CanvasDrag(eventData);
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    IsDragging = false;
    UIController.CanvasStopDrag();
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (!IsDragging)
    {
      UIController.CanvasClicked(eventData);
    }
  }
}
