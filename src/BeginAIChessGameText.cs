using UnityEngine;
using System.Collections;

public class BeginAIChessGameText : MonoBehaviour {
    public GameObject particleEffect;
    public GameObject beginGameText;

    private bool bVisible;
    
    /// <summary>
    /// Resets a showing banner before restarting it; an earlier countdown still running can hide
    /// the new one before its full 3 seconds.
    /// </summary>
    public void ShowBeginAIGameText()
    {
        if(bVisible)
        {
            particleEffect.SetActive(false);
            beginGameText.SetActive(false);
            bVisible = false;
        }

        particleEffect.SetActive(true);
        beginGameText.SetActive(true);
        bVisible = true;
        
        StartCoroutine(CountdownTillInactive());
    }

    public IEnumerator CountdownTillInactive()
    {
        yield return new WaitForSeconds(3);

        particleEffect.SetActive(false);
        beginGameText.SetActive(false);
        bVisible = false;
    }
}
