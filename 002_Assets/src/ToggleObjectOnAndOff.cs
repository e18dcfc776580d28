/*
 * Flips the assigned object's active state on each pointer click, and does nothing when no object
 * is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToggleObjectOnAndOff : MonoBehaviour, IPointerClickHandler
{

	public GameObject ObjectToToggle;
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (ObjectToToggle) 
		{
			ObjectToToggle.SetActive(!ObjectToToggle.activeSelf);
		}
	}

}
