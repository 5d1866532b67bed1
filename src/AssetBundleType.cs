/// <summary>
/// Kind of content an asset bundle holds: a whole room, or a background placed inside a room.
/// </summary>
public enum AssetBundleType
{
    BUNDLETYPE_ROOM,
    BUNDLETYPE_BACKGROUND
}
