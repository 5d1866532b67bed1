using UnityEngine;

/// <summary>
/// Assign the MagicTable.cs script to the parent object of the Intended Table
/// Control the placement of the Table according to preferences
/// Create Chairs for spaces by using the MagicTableChair.cs script
/// Four possible labels - North, East, South, West
/// 
/// Set the size:
///   Large (6x6), Small (4x4) 
/// </summary>
public class MagicTable : MonoBehaviour
{
    /// <summary>
    /// Only the Large and Small sizes exist; GameRoom uses Large to choose the RPG table and treats
    /// any other table as the standard one.
    /// </summary>
    enum Size
    {
        Small,
        Large
    }

    [SerializeField]
    Size size;

    public bool IsLargeTable()
    {
        return (size == Size.Large);
    }
}
