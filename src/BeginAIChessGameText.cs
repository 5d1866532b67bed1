using UnityEngine;
using System.Collections;

public class BeginAIChessGameText : MonoBehaviour {
    public GameObject particleEffect;
    public GameObject beginGameText;

    private bool bVisible;
    private Coroutine countdown;
    
    /// <summary>
    /// Resets a showing banner and stops its countdown before restarting it, so the new one stays
    /// its full 3 seconds.
    /// </summary>
    public void ShowBeginAIGameText()
    {
        if(bVisible)
        {
            particleEffect.SetActive(false);
            beginGameText.SetActive(false);
            bVisible = false;
            StopCoroutine(countdown);
        }

        particleEffect.SetActive(true);
        beginGameText.SetActive(true);
        bVisible = true;
        
        countdown = StartCoroutine(CountdownTillInactive());
    }

    public IEnumerator CountdownTillInactive()
    {
        yield return new WaitForSeconds(3);

        particleEffect.SetActive(false);
        beginGameText.SetActive(false);
        bVisible = false;
    }
}
