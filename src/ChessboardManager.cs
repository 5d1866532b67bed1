/*
 * Serves board prefabs from the inspector list, either in turn or by index, and remembers which
 * one is current. Returns null on an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChessboardManager : MonoBehaviour {
    [SerializeField] List<GameObject> chessboardPrefabs = new List<GameObject>();

    GameObject currentChessboardPrefab;

    public ChessboardManager() {
    }
    public void Initialize() {
    }
    
    public GameObject GetCurrentChessboardPrefab() {
        return currentChessboardPrefab;
    }
    
    public GameObject GetNextChessboardPrefab() {
        if (chessboardPrefabs.Count <= 0) {
            return null;
        }

        // IndexOf is -1 before any prefab is chosen, so the first call returns the first entry.
        int nextChessboardPrefab = (chessboardPrefabs.IndexOf(currentChessboardPrefab) + 1) % chessboardPrefabs.Count;
        currentChessboardPrefab = chessboardPrefabs[nextChessboardPrefab];

        return currentChessboardPrefab;
    }

    public GameObject GetChessboardPrefab(int index) {
        if (chessboardPrefabs.Count <= 0) {
            return null;
        }

        // The index wraps around the list; with three prefabs, index 4 selects entry 1.
        int nextChessboardPrefab = index % chessboardPrefabs.Count;
        currentChessboardPrefab = chessboardPrefabs[nextChessboardPrefab];

        return currentChessboardPrefab;
    }

    public int GetChessboardIndex() {
        if (chessboardPrefabs.Count <= 0) {
            return 0;
        }

        // Returns -1 if the current prefab is null or no longer in the list.
        return chessboardPrefabs.IndexOf(currentChessboardPrefab);
    }
}
