/*
 * Treats a click arriving within 0.4 seconds of the last recorded click as a double click, sending
 * ToggleAll to ModelManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoubleClick : MonoBehaviour, IPointerClickHandler
{
	static GameObject modelManager;
	float lastClick;
	float interval = .4f;

	public void Start()
	{
		if (modelManager == null)
		{
			modelManager = GameObject.Find("/ModelManager");
		}
	}

    public void OnPointerClick(PointerEventData eventData)
	{
		if ((lastClick + interval) > Time.time)
		{
			// double click action
			if (modelManager != null)
			{
				modelManager.SendMessage("ToggleAll");
			}
		}
		else
		{
			// Only single clicks reset lastClick, so a quick third click also counts as a double.
			lastClick = Time.time;
		}
	}
}
