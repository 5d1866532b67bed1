/*
 * Manages a fixed pool of row objects found among the box's children. Initialize caches and
 * prepares them, then hides them all. AddUserListBoxItem fills the next free row in order, and
 * Clear hides every row and resets the count. Initialize has to come before Clear or Add.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIUserListBox : MonoBehaviour
{
	private int itemCount;
    private UIUserListBoxItem[] items;                                      //The list of items in the box

    public void Initialize()
	{
		items = gameObject.GetComponentsInChildren<UIUserListBoxItem>();

		foreach (UIUserListBoxItem listItem in items)
        {
			listItem.Initialize();
        }

		Clear();
	}

	public void Clear()
    {
		foreach (UIUserListBoxItem listItem in items)
		{
			listItem.Clear();
			listItem.Deactivate();
		}
		itemCount = 0;
    }

	public void AddUserListBoxItem(string oculusID, ulong userID, bool onlinePresence, Action<ulong> callback)
	{
		// Extra users are dropped once the pool is full; with 5 rows, the sixth add returns.
		if(itemCount >= items.Length)
        {
			return;
        }
		items[itemCount].SetFields(oculusID, userID, onlinePresence);
		// Subscribed with +=, so Clear's reset of each row is what stops callbacks from piling up.
		items[itemCount].OnActionButtonClick += callback;
		items[itemCount].Activate();
		itemCount++;
	}
} // UIUserlistBox
