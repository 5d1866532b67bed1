/*
 * Hands out chess set prefabs from the inspector list in turn. GetNextChessSetPrefab steps to the
 * next one and wraps back to the first. It returns null when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChessSetManager : MonoBehaviour {
    [SerializeField] List<GameObject> chessSetPrefabs = new List<GameObject>();

    GameObject currentChessSetPrefab;

    public ChessSetManager() {
    }
    public void Initialize() {
    }
        
    public GameObject GetCurrentChessSetPrefab() {
        return currentChessSetPrefab;
    }
    
    public GameObject GetNextChessSetPrefab() {
        if (chessSetPrefabs.Count <= 0) {
            return null;
        }

        // IndexOf gives -1 when nothing is current yet, so the first call picks index 0. With
        // three prefabs, the third wraps to (2 + 1) % 3 = 0.
        int nextChessSetPrefab = (chessSetPrefabs.IndexOf(currentChessSetPrefab) + 1) % chessSetPrefabs.Count;
        currentChessSetPrefab = chessSetPrefabs[nextChessSetPrefab];

        return currentChessSetPrefab;
    }
}
