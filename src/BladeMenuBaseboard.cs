/*
 * Toggles every other GUIWindow in the scene. The first press hides them and keeps the list, and
 * the next press shows that same list again.
 */
using UnityEngine;

public class BladeMenuBaseboard : GUIWindow {

    public GameObject menuButtonObject;
    public GameObject voiceButtonObject;

    private bool isEnabled = true;
    private GUIWindow[] hiddenMenuList;
    
    public override void Initialize()
    {
        base.Initialize();
    }

    public void OnMenuButtonPressed()
    {
        if (isEnabled)
        {
            hiddenMenuList = FindObjectsOfType<GUIWindow>();
            for (int i = 0; i < hiddenMenuList.Length; ++i)
            {
                if(hiddenMenuList[i] != this)
                    hiddenMenuList[i].Hide();
            }
        }
        else
        {
            // Reuses the array from the hiding press instead of searching again, so windows
            // created after the hide are not shown here.
            for (int i = 0; i < hiddenMenuList.Length; ++i)
            {
                hiddenMenuList[i].Show();
            }
        }
        isEnabled = !isEnabled;
    }
}
