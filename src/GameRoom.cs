/*
 * Represents one room that is parked away from play and moved into place when used. Initialize
 * caches the room's start position and sorts child tables by size. It also regroups teleport
 * locators into a hierarchy by token and snapshots the main camera's tonemapper and bloom
 * settings. Activate moves the room to a fixed spot and re-applies those snapshots and the saved
 * skybox, so each room restores its own look. Deactivate sends the room back. Initialize has to
 * run first, because the other methods use thisTransform. SaveSkybox has to be called before
 * Activate for a captured skybox to be applied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class GameRoom : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the camera tonemapper's LUT and curve fields. lut3D holds the inverse of the
    /// tonemapper's 2D-LUT flag.
    /// </summary>
    private class LutData
    {
        public bool enableLut;
        public Texture2D lookupTexture;
        public float lutAmount;
        public bool lut3D;
        public DeluxeTonemapper.Mode mode;
        public float white;
        public float black;
        public float toe;
        public float shoulder;
        public float lumSat;
        public float crossOver;
        public Vector4 toeCoeff;
        public Vector4 shoulderCoeff;
    }

    /// <summary>
    /// Snapshot of the camera's optimized bloom component, including whether it was enabled.
    /// </summary>
    private class BloomData
    {
        public bool enabled;
        public float threshold;
        public float intensity;
        public float blurSize;
        public int blurIterations;
        public BloomOptimized.BlurType blurType;
    }

    protected enum Size
    {
        NotSet,
        SixBySix,
        EightByEight,
    }

    [SerializeField] protected string label;
	[SerializeField] protected string token;
    [SerializeField] protected Size roomSize;
    [SerializeField] private GameObject EastChairObject;
    [SerializeField] private GameObject WestChairObject;
    [SerializeField] private GameObject NorthChairObject;
    [SerializeField] private GameObject SouthChairObject;
    [SerializeField] private GameObject StandardTableObject;
    [SerializeField] private GameObject RPGTableObject;
    [SerializeField] private Light DirectionalLight;
    protected Transform thisTransform;
    private UserTeleportLocationList userTeleportLocations;
    /// <summary>
    /// Scene-authored position captured in Initialize and restored by Deactivate.
    /// </summary>
    private Vector3 inactivePosition;
    private LutData lutData = new LutData();
    private BloomData bloomData = new BloomData();
    private Material skyboxMaterial;

    public string Label
	{
		get
		{
			return label;
		}
	}

	public string Token
	{
		get
		{
			return token;
		}
	}

	public virtual void Initialize()
    {
		thisTransform = transform;
		inactivePosition = thisTransform.position;

		// Find all the Tables in this GameObject list.
		MagicTable[] magicTables = gameObject.GetComponentsInChildren<MagicTable>();
		foreach (MagicTable magicTable in magicTables)
        {
			// On each MagicTable, check to see if the magic_table.script has a label of "Large" (RPG Table) or "Small" (Standard Table).
			if(magicTable.IsLargeTable())
            {
				RPGTableObject = magicTable.gameObject;
				RPGTableObject.SetActive(false);
			}
            else
            {
				StandardTableObject = magicTable.gameObject;
			}
		}

		// Find all the UserTeleportLocations in this GameObject list.
		userTeleportLocations = gameObject.GetComponentInChildren<UserTeleportLocationList>();
		if(userTeleportLocations != null)
        {
			UserTeleportLocation locationDefault = null;
			UserTeleportLocation locationWest = null;
			UserTeleportLocation locationNorth = null;
			UserTeleportLocation locationEast = null;
			UserTeleportLocation[] teleportLocations = gameObject.GetComponentsInChildren<UserTeleportLocation>();
			foreach (UserTeleportLocation teleportLocation in teleportLocations)
			{
				switch (teleportLocation.Token)
				{
					case "default":
						locationDefault = teleportLocation;
						teleportLocation.transform.parent = userTeleportLocations.transform;
						break;
					case "west":
						locationWest = teleportLocation;
						teleportLocation.transform.parent = userTeleportLocations.transform;
						break;
					case "north":
						locationNorth = teleportLocation;
						teleportLocation.transform.parent = userTeleportLocations.transform;
						break;
					case "east":
						locationEast = teleportLocation;
						teleportLocation.transform.parent = userTeleportLocations.transform;
						break;
				}
			}

			foreach (UserTeleportLocation teleportLocation in teleportLocations)
			{
				switch (teleportLocation.Token)
				{
					case "defaultlevel":
					case "defaultlower":
					case "defaultlowest":
					case "defaulthighest":
						teleportLocation.transform.parent = locationDefault.transform;
						break;
					case "westlevel":
					case "westlower":
					case "westlowest":
					case "westhighest":
						teleportLocation.transform.parent = locationWest.transform;
						break;
					case "northlevel":
					case "northlower":
					case "northlowest":
					case "northhighest":
						teleportLocation.transform.parent = locationNorth.transform;
						break;
					case "eastlevel":
					case "eastlower":
					case "eastlowest":
					case "easthighest":
						teleportLocation.transform.parent = locationEast.transform;
						break;
				}
			}

			// Called only after both reparenting passes, so it runs on the regrouped hierarchy.
			userTeleportLocations.Initialize();
		}

		// Captures the camera effects as they stand when this room initializes, for Activate to
		// restore later.
		SaveDeluxeTonemapperSettings();
		SaveBloomSettings();
	}

    /// <summary>
    /// Statically batches objects whose names contain "Table" or "Chair" under a root whose name
    /// contains "Room" or "Lounge". The last matching root wins. The match is case-sensitive, and a
    /// name matching both groups counts as furniture. Nothing happens without a root or without
    /// furniture.
    /// </summary>
    protected void BatchStandardObjects()
	{
		// Batch Non-Prefab objects.
		MeshFilter[] roomMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
		System.Collections.Generic.List<GameObject> combineList = new System.Collections.Generic.List<GameObject>();
		GameObject targetForCombine = null;

		foreach (MeshFilter meshFilter in roomMeshFilters)
		{
			if (meshFilter.gameObject.name.Contains("Table") || meshFilter.gameObject.name.Contains("Chair"))
			{
				combineList.Add(meshFilter.gameObject);
			}
			else if (meshFilter.gameObject.name.Contains("Room") || meshFilter.gameObject.name.Contains("Lounge"))
			{
				targetForCombine = meshFilter.gameObject;
			}
		}

		if(targetForCombine != null && combineList.Count > 0)
        {
			GameObject[] combineArray = new GameObject[combineList.Count];
			combineList.CopyTo(combineArray);
			StaticBatchingUtility.Combine(combineArray, targetForCombine);
		}
	}

	public void InstantiateRPGTable(GameObject RPGTablePrefab)
    {
		if (RPGTablePrefab == null)
			return;

		// SetParent with worldPositionStays false keeps (-0.1, 0, 0.625) as the local offset
		// inside the room. This needs Initialize to have set thisTransform.
		RPGTableObject = Instantiate(RPGTablePrefab);
		RPGTableObject.transform.position = new Vector3(-0.1f, 0, 0.625f);
		RPGTableObject.transform.SetParent(thisTransform, false);
		RPGTableObject.SetActive(false);
    }

	public virtual void Activate()
    {
		// Move this room to the Origin, here.
		thisTransform.position = new Vector3(4, 0, 4);
		ApplyDeluxeTonemapperSettings();
		ApplyBloomSetting();
		SetSkybox();
		gameObject.SetActive(true);
	}

	public virtual void Deactivate()
    {
		// Move this room to the inactive distant location.
		thisTransform.position = inactivePosition;
		gameObject.SetActive(false);
    }

	/// <summary>
	/// The base class shows no pictures and returns 0.
	/// </summary>
	public virtual int DisplayNextPictureSet()
	{
		// Nothing here but here for polymorphic call in GalleryRoom.
		return 0;
	}

	public virtual void DisplayPictureSet(int pictureSetIndex)
	{
		// Nothing here but here for polymorphic call in GalleryRoom.
	}

	/// <summary>
	/// Returns null when Initialize found no locator list.
	/// </summary>
	public Transform GetDefaultLocation()
    {
		if(userTeleportLocations == null)
			return null;
		return userTeleportLocations.GetLocator("default");
	}

	/// <summary>
	/// The "north" locator serves as the opponent's spot.
	/// </summary>
	public Transform GetDefaultOpponentLocation()
	{
		if(userTeleportLocations == null)
			return null;
		return userTeleportLocations.GetLocator("north");
	}

	public Transform GetNextTeleportLocation()
    {
		if(userTeleportLocations == null)
			return null;
		return userTeleportLocations.GetNextLocator();
    }

	public Transform GetNextVantagePoint()
    {
		if(userTeleportLocations == null)
        {
			return null;
        }
		return userTeleportLocations.GetNextVantagePoint();
	}

    /// <summary>
    /// With no tonemapper on the camera, the LUT is recorded as disabled.
    /// </summary>
    private void SaveDeluxeTonemapperSettings()
	{
		DeluxeTonemapper deluxeTonemapper = Camera.main.gameObject.GetComponent<DeluxeTonemapper>();
		if(deluxeTonemapper != null)
		{
			lutData.enableLut = deluxeTonemapper.m_EnableLut0;
			lutData.lookupTexture = deluxeTonemapper.m_2DLut0;
			lutData.lutAmount = deluxeTonemapper.m_Lut0Amount;
			lutData.lut3D = !deluxeTonemapper.m_Use2DLut;
			lutData.mode = deluxeTonemapper.m_Mode;
			lutData.white = deluxeTonemapper.m_MainCurve.m_WhitePoint;
			lutData.black = deluxeTonemapper.m_MainCurve.m_BlackPoint;
			lutData.toe = deluxeTonemapper.m_MainCurve.m_ToeStrength;
			lutData.shoulder = deluxeTonemapper.m_MainCurve.m_ShoulderStrength;
			lutData.lumSat = deluxeTonemapper.m_MainCurve.m_LuminositySaturationPoint;
			lutData.crossOver = deluxeTonemapper.m_MainCurve.m_CrossOverPoint;
			lutData.toeCoeff = deluxeTonemapper.m_MainCurve.m_ToeCoef;
			lutData.shoulderCoeff = deluxeTonemapper.m_MainCurve.m_ShoulderCoef;
		}
		else
        {
			lutData.enableLut = false;
        }
	}

	private void ApplyDeluxeTonemapperSettings()
    {
		DeluxeTonemapper deluxeTonemapper = Camera.main.gameObject.GetComponent<DeluxeTonemapper>();
		if (deluxeTonemapper != null)
		{
			if(lutData.enableLut == true)
            {
				deluxeTonemapper.m_EnableLut0 = true;
				deluxeTonemapper.m_Lut0Amount = lutData.lutAmount;
				deluxeTonemapper.m_Use2DLut = !lutData.lut3D;
				deluxeTonemapper.m_2DLut0 = lutData.lookupTexture;
				// Runs after the texture and 2D flag are assigned so the conversion uses the new
				// values.
				deluxeTonemapper.ConvertAndApply2dLut();

				deluxeTonemapper.m_Mode = lutData.mode;
				deluxeTonemapper.m_MainCurve.m_WhitePoint = lutData.white;
				deluxeTonemapper.m_MainCurve.m_BlackPoint = lutData.black;
				deluxeTonemapper.m_MainCurve.m_ToeStrength = lutData.toe;
				deluxeTonemapper.m_MainCurve.m_ShoulderStrength = lutData.shoulder;
				deluxeTonemapper.m_MainCurve.m_LuminositySaturationPoint = lutData.lumSat;
				deluxeTonemapper.m_MainCurve.m_CrossOverPoint = lutData.crossOver;
				deluxeTonemapper.m_MainCurve.m_ToeCoef = lutData.toeCoeff;
				deluxeTonemapper.m_MainCurve.m_ShoulderCoef = lutData.shoulderCoeff;
			}
			else
			{
				// Only the LUT flag is turned off, so mode and curve values stay as the last
				// applied room left them.
				deluxeTonemapper.m_EnableLut0 = false;
			}
		}
	}

	private void SaveBloomSettings()
    {
		// Bloom (Optimized) - (Script name: BloomOptimized)
		BloomOptimized bloomOptimized = Camera.main.gameObject.GetComponent<BloomOptimized>();
		if (bloomOptimized != null)
		{
			// Records the component's enabled state, not just its settings.
			bloomData.enabled = bloomOptimized.enabled;
			bloomData.threshold = bloomOptimized.threshold;
			bloomData.intensity = bloomOptimized.intensity;
			bloomData.blurSize = bloomOptimized.blurSize;
			bloomData.blurIterations = bloomOptimized.blurIterations;
			bloomData.blurType = bloomOptimized.blurType;
		}
        else
        {
			bloomData.enabled = false;
		}
	}

	private void ApplyBloomSetting()
    {
		BloomOptimized bloomOptimized = Camera.main.gameObject.GetComponent<BloomOptimized>();
		if (bloomOptimized != null)
		{
			if (bloomData.enabled == true)
			{
				bloomOptimized.enabled = true;
				bloomOptimized.threshold = bloomData.threshold;
				bloomOptimized.intensity = bloomData.intensity;
				bloomOptimized.blurSize = bloomData.blurSize;
				bloomOptimized.blurIterations = bloomData.blurIterations;
				bloomOptimized.blurType = bloomData.blurType;
			}
			else
			{
				bloomOptimized.enabled = false;
			}
		}
	}

	/// <summary>
	/// Uses the camera's own Skybox component when it has one, otherwise the global render setting.
	/// SetSkybox makes the same choice when writing back.
	/// </summary>
	public void SaveSkybox()
    {
		// *** Skybox ***
		Skybox skyboxComponent = Camera.main.gameObject.GetComponent<Skybox>();
		if(skyboxComponent != null)
        {
			skyboxMaterial = skyboxComponent.material;
        }
		else
        {
			skyboxMaterial = RenderSettings.skybox;
        }
	}

	private void SetSkybox()
	{
		// *** Skybox ***
		Skybox skyboxComponent = Camera.main.gameObject.GetComponent<Skybox>();
		if (skyboxComponent != null)
		{
			skyboxComponent.material = skyboxMaterial;
		}
		else
		{
			RenderSettings.skybox = skyboxMaterial;
		}
	}
}
