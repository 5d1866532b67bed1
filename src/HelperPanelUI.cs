/*
 * Hides its game object once timeTillFade seconds have passed after Start, by waiting in a
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HelperPanelUI : MonoBehaviour { 

    public float timeTillFade;


    void Start() {
        StartCoroutine(WaitTimerTillDeactivate());
    }

	private IEnumerator WaitTimerTillDeactivate() {
		
		yield return new WaitForSeconds (this.timeTillFade);

        gameObject.SetActive(false);
	}
}
