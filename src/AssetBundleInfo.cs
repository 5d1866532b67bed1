/*
 * Plain value type describing one bundle request (name, version, placement offset, type, parent
 * name and a server flag), all set by the constructor.
 */
using UnityEngine;

public struct AssetBundleInfo
{
	public string name;

	public int version;

	public Vector3 position;

	public string parent;

	public AssetBundleType type;

	public bool loadFromServer;

	public AssetBundleInfo(string bundleName, int bundleVersion, Vector3 bundlePosition, AssetBundleType bundleType, string bundleParent, bool loadBundleFromServer)
	{
		name = bundleName;
		version = bundleVersion;
		position = bundlePosition;
		parent = bundleParent;
		type = bundleType;
		loadFromServer = loadBundleFromServer;
	}
}
