/*
 * Handles one row in a user list. Initialize scans the row's direct children, takes a Button as
 * the action button and hooks its gaze target's click. It takes the Text of the last non-button
 * child as the name label, or null if that child has none. A click raises OnActionButtonClick with
 * the stored userID, and Clear removes every subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIUserListBoxItem : MonoBehaviour
{
	private Transform thisTransform;                            //Cached transform for efficiency
	private ulong userID;
	private Text oculusIDText;
	private Button actionButton;

    public event Action<ulong> OnActionButtonClick;

	public void Initialize()
    {
		thisTransform = transform;
		foreach (Transform child in thisTransform)
		{
			Button button = child.GetComponent<Button>();
			if (button != null)
            {
				actionButton = button;
				VRGazeTarget vrButton = actionButton.GetComponent<VRGazeTarget>();
				if(vrButton != null)
                {
					vrButton.OnClick += HandleActionButtonOnClickEvent;
				}
			}
			else
			{
				oculusIDText = child.GetComponent<Text>();
			}
		}
	} //Initialize

	public void Clear()
	{
		// Assigning null inside the class removes every subscriber at once.
		OnActionButtonClick = null;
	} //Clear

	public void Activate()
	{
		gameObject.SetActive(true);
	} //Activate

	public void Deactivate()
	{
		gameObject.SetActive(false);
	} //Deactivate

	public void SetFields(string oculusID, ulong userID, bool onlinePresence)
	{
		this.userID = userID;
		if(oculusIDText != null)
        {
			oculusIDText.text = oculusID;
        }
		if(actionButton != null)
        {
			// The button is hidden for offline users.
			actionButton.gameObject.SetActive(onlinePresence);
		}
	} //SetFields

	void HandleActionButtonOnClickEvent()
    {
		// Raising the event needs a subscriber, because invoking a null event throws.
		if (OnActionButtonClick != null)
        {
			OnActionButtonClick(userID);
        }
	} //HandleActionButtonOnClickEvent
} //UIUserListBoxItem
