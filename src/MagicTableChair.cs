using UnityEngine;

/// <summary>
/// In each table Chair placeholder, create a child object for the Seat object.
/// In the Inspector, set the TableRelativePlacement for the chair object.
/// </summary>
public class MagicTableChair : MonoBehaviour
{
    /// <summary>
    /// Side of the table this chair sits on.
    /// </summary>
    public enum TableRelativePlacement
    {
        North,
        East,
        South,
        West
    }

    [SerializeField]
    TableRelativePlacement placement;

    public TableRelativePlacement Placement
    {
        get { return placement; }
    }
}
