/*
 * Cycles through an inspector list of chess-set prefabs and remembers the one handed out last.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChessPieceSetManager : MonoBehaviour
{
	private GameObject currentChessPieceSetPrefab;

	[SerializeField]
	private List<GameObject> chessPieceSetPrefabs = new List<GameObject>();


	public void Initialize()
	{
	}


	public GameObject GetCurrentChessPieceSetPrefab ()
	{
		return currentChessPieceSetPrefab;
	}

	public GameObject GetNextChessPieceSetPrefab ()
	{
		if (chessPieceSetPrefabs.Count == 0) return null;

		// IndexOf gives -1 while no set is current, so the first call yields index 0; with three
		// sets, index 2 wraps to (2 + 1) % 3 = 0.
		int newIndex = (chessPieceSetPrefabs.IndexOf (currentChessPieceSetPrefab) + 1) % chessPieceSetPrefabs.Count;		//will transition to any int from 0 to chesspiecesetprefabs.Count - 1;
		currentChessPieceSetPrefab = chessPieceSetPrefabs [newIndex];
		return currentChessPieceSetPrefab;
	}
	
}
