/*
 * Orbits every direct child around this object's position and up axis at speed degrees per second.
 * Awake caches the transform, and Start collects the children once, so children added later do not
 * spin.
 */
using UnityEngine;

public class ChildObjectSpinner : MonoBehaviour
{
    protected Transform thisTransform;
    protected Transform[] objectsToSpin;
    [SerializeField]
    protected float speed = 2f;

    private void Awake()
    {
        thisTransform = gameObject.transform;
    }

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        objectsToSpin = new Transform[thisTransform.childCount]; 
        for(int i = 0; i < thisTransform.childCount; ++i)
        {
            objectsToSpin[i] = thisTransform.GetChild(i);
        }
    }
	
	
    private void Update()
    {
        for (int i = 0; i < objectsToSpin.Length; ++i)
        {
            // rotate around parent object with speed
            objectsToSpin[i].RotateAround(thisTransform.position, thisTransform.up, speed*Time.deltaTime);
        }
    }
}
