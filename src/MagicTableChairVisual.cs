using UnityEngine;

/// <summary>
/// In each table chair object, parent a Chair visual.
/// </summary>
public class MagicTableChairVisual : MonoBehaviour
{
    /// <summary>
    /// West = 2 gives West the same value as South.
    /// </summary>
    enum Placement
    {
        North,
        East,
        South,
        West = 2
    }


}
