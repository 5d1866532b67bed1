/*
 * Scrolls the renderer's main texture, its _BumpMap texture, or both, by setting each offset every
 * frame to elapsed time times the speed on each axis.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
    private Renderer thisRenderer;
    public float scrollingSpeedX;
    public float scrollingSpeedY;
    public bool scrollMainTexture = true;
    public bool scrollBumpMap;

	void Start()
    {
        thisRenderer = GetComponent<Renderer>();
    }
	
	
	void Update()
    {
        if (scrollMainTexture)
        {
            // The offset is computed from Time.time rather than accumulated, so a speed of 0.5
            // gives an offset of 5 after 10 seconds.
            thisRenderer.material.mainTextureOffset = new Vector2(Time.time * scrollingSpeedX,
                                                                  Time.time * scrollingSpeedY);
        }
        if (scrollBumpMap)
        {
            thisRenderer.material.SetTextureOffset("_BumpMap",
                                                   new Vector2(Time.time * scrollingSpeedX,
                                                               Time.time * scrollingSpeedY));
        }
	}
}
