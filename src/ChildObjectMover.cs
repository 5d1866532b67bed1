/*
 * Moves every direct child of this object back and forth along the three local axes, relative to
 * where each child sat when Start ran. Start records the children and their origins once, so
 * children added later are not moved. Update then sets each child to its origin plus a time-based
 * offset on each axis.
 */
using UnityEngine;

public class ChildObjectMover : MonoBehaviour
{
    protected Transform thisTransform;
    [SerializeField]
    protected float speedX;
    [SerializeField]
    protected float distanceX;
    [SerializeField]
    protected float speedY;
    [SerializeField]
    protected float distanceY;
    [SerializeField]
    protected float speedZ;
    [SerializeField]
    protected float distanceZ;
    protected Transform[] objectsToMove;
    protected Vector3[] objectsToMoveOrigin;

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
        objectsToMove = new Transform[thisTransform.childCount];
        objectsToMoveOrigin = new Vector3[objectsToMove.Length];
        for (int i = 0; i < thisTransform.childCount; ++i)
        {
            objectsToMove[i] = thisTransform.GetChild(i);
            objectsToMoveOrigin[i] = objectsToMove[i].transform.localPosition;
        }
    }

    private void Update()
    {
        for (int i = 0; i < objectsToMove.Length; ++i)
        {
            // The offset depends only on time, so all children move in step.
            objectsToMove[i].localPosition = objectsToMoveOrigin[i] +
                                             new Vector3(AxisOffset(speedX, distanceX),
                                                         AxisOffset(speedY, distanceY),
                                                         AxisOffset(speedZ, distanceZ));
        }
    }

    private float AxisOffset(float speed, float distance)
    {
        if (speed == 0 || distance == 0)
            return 0;
        // The offset runs from 0 up to distance and back; speed 2 and distance 1 at time 0.75 give
        // PingPong(1.5, 1) = 0.5.
        return Mathf.PingPong(Time.time * speed, distance);
    }
}
