/*
 * Builds a bundle's contents in the scene from data serialized with it. Initialize instantiates
 * each recorded instance relative to a given offset. Depending on the bundle type, it first merges
 * the bundle's lightmap pairs into the scene's lightmap table, then links each instance's
 * renderers and reflection probes to their baked data, and finally applies a skybox or camera
 * post-processing. Renderers and probes are matched to records by instance index plus GameObject
 * name, and an Applied flag lets each record be used once. Terminate destroys the instances
 * created by the last Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class DLC_BundleData : MonoBehaviour
{
	/// <summary>
	/// Everything captured for the bundle; lightmaps holds textures in pairs, far then near, so
	/// pair k sits at indices 2k and 2k+1.
	/// </summary>
	[System.Serializable]
	public class AcquiredData
	{
		public List<InstanceData> instanceData;

		public List<MeshLightData> meshLights;

		public List<ReflectionProbeData> reflectionData;

		public Texture2D[] lightmaps;

		public Material skybox;

		public LutData lut;

		public BloomData bloom;

		public string stats;
	}

	/// <summary>
	/// prefabIndex indexes prefabObjs when active is true, otherwise inactivePrefabs; position is
	/// added to the offset passed to Initialize.
	/// </summary>
	[System.Serializable]
	public class InstanceData
	{
		public int prefabIndex;

		public string instanceName;

		public Vector3 position;

		public Quaternion rotation;

		public bool active;
	}

	/// <summary>
	/// Ties a renderer, found by instance index and its GameObject name without the (Clone) suffix,
	/// to a bundle lightmap pair index; a negative lightmapIndex consumes the record without
	/// changing the renderer.
	/// </summary>
	[System.Serializable]
	public class MeshLightData
	{
		public string meshGoName;

		public int instanceIndex;

		public int lightmapIndex;

		public Vector4 lightmapScaleOffset;

		/// <summary>
		/// Set when a renderer claims this record, so a second renderer with the same name in the
		/// same instance moves on to the next matching record.
		/// </summary>
		[HideInInspector]
		public bool Applied;
	}

	/// <summary>
	/// Matched to a probe the same way MeshLightData is matched to a renderer, by instance index
	/// and name without (Clone).
	/// </summary>
	[System.Serializable]
	public class ReflectionProbeData
	{
		public string probeGoName;

		public int instanceIndex;

		public Cubemap bakedTexture;

		[HideInInspector]
		public bool Applied;
	}

	/// <summary>
	/// Copied field by field onto the main camera's DeluxeTonemapper; lut3D is inverted into the
	/// tonemapper's 2D flag.
	/// </summary>
	[System.Serializable]
	public class LutData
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
	/// Copied onto the main camera's BloomOptimized; a null BloomData disables bloom instead.
	/// </summary>
	[System.Serializable]
	public class BloomData
	{
		public bool enabled;

		public float threshold;

		public float intensity;

		public float blurSize;

		public int blurIterations;

		public BloomOptimized.BlurType blurType;
	}

	/// <summary>
	/// Flags below derive from this: RoomOnly gives room only; LitRoom adds lightmaps; CamRoom adds
	/// lightmaps and camera settings; Background gives lightmaps and skybox; None gives none of
	/// them.
	/// </summary>
	public enum BundleTypes
	{
		None,
		RoomOnly,
		LitRoom,
		CamRoom,
		Background
	}

	[SerializeField]
	private BundleTypes bundleType;

	[SerializeField]
	private GameObject[] prefabObjs;

	[SerializeField]
	private GameObject[] inactivePrefabs;

	[SerializeField]
	private AcquiredData data;

	/// <summary>
	/// Created on the first Initialize and cleared on later ones, so it only holds the latest set
	/// of instances.
	/// </summary>
	private List<GameObject> instancedObjs;

	/// <summary>
	/// Kept so the manager can unload the bundle when this content is removed.
	/// </summary>
	private AssetBundle myBundle;

	public BundleTypes BundleType
	{
		get
		{
			return bundleType;
		}
	}

	public AcquiredData Data
	{
		get
		{
			return data;
		}
	}

	public GameObject[] PrefabObjs
	{
		get
		{
			return prefabObjs;
		}
	}

	public GameObject[] InactivePrefabs
	{
		get
		{
			return inactivePrefabs;
		}
	}

	public List<GameObject> GetInstancedObjs
	{
		get
		{
			return instancedObjs;
		}
	}

	public AssetBundle MyBundle
	{
		get
		{
			return myBundle;
		}
	}

	public bool BundleLightmap
	{
		get
		{
			return bundleType != BundleTypes.None && bundleType != BundleTypes.RoomOnly;
		}
	}

	public bool BundleRoom
	{
		get
		{
			if (bundleType != BundleTypes.RoomOnly && bundleType != BundleTypes.LitRoom)
			{
				return bundleType == BundleTypes.CamRoom;
			}
			return true;
		}
	}

	public bool BundleCameraSettings
	{
		get
		{
			return bundleType == BundleTypes.CamRoom;
		}
	}

	public bool BundleSkybox
	{
		get
		{
			return bundleType == BundleTypes.Background;
		}
	}

	/// <summary>
	/// Lightmaps are gathered before any instance is created because ConnectToLightmaps needs the
	/// pair-to-slot map for each instance.
	/// </summary>
	public void Initialize(Vector3 DLC_Pos, AssetBundle localBundle)
	{
		int lightmapCount = 0;
		int lightmapNew = 0;
		int[] lightmapMap = null;
		myBundle = localBundle;
		if (BundleLightmap)
		{
			GatherLightmaps(ref lightmapCount, ref lightmapNew, ref lightmapMap);
		}
		if (instancedObjs == null)
		{
			instancedObjs = new List<GameObject>();
		}
		else
		{
			instancedObjs.Clear();
		}
		// Starts at -1 so the first instance gets index 0, matching the instanceIndex values in
		// meshLights and reflectionData.
		int instanceIndex = -1;
		foreach (InstanceData datum in data.instanceData)
		{
			instanceIndex++;
			GameObject original = (datum.active ? prefabObjs[datum.prefabIndex] : inactivePrefabs[datum.prefabIndex]);
			GameObject instance = Object.Instantiate(original, DLC_Pos + datum.position, datum.rotation) as GameObject;
			instancedObjs.Add(instance);
			// lightmapNew of 0 means the bundle had fewer than two lightmap textures and no map
			// was built, so linking is skipped.
			if (BundleLightmap && lightmapNew > 0)
			{
				ConnectToLightmaps(instance, instanceIndex, lightmapMap);
			}
			// Probes are linked for every bundle type, not only lit ones.
			DeployReflectionProbe(instance, instanceIndex);
		}
		if (BundleSkybox)
		{
			Camera.main.gameObject.GetComponent<Skybox>().material = data.skybox;
		}
		if (BundleCameraSettings)
		{
			DeployCameraSettings(data);
		}
	}

	/// <summary>
	/// Removes only the spawned instances; the manager destroys this object and unloads the bundle
	/// afterwards.
	/// </summary>
	public void Terminate()
	{
		foreach (GameObject instancedObj in instancedObjs)
		{
			Object.Destroy(instancedObj);
		}
		instancedObjs.Clear();
	}

	/// <summary>
	/// Places bundle lightmap pairs into scene slots whose far map is empty first, then appends
	/// slots for the rest, recording each pair's slot in lightmapMap. Example: 3 scene slots with
	/// slot 1 empty and 4 bundle textures gives 2 pairs and 1 empty slot, so slotCount = 3 + (2 -
	/// 1) = 4; pair 0 fills slot 1, pair 1 lands in new slot 3, and lightmapMap = [1, 3].
	/// </summary>
	private void GatherLightmaps(ref int lightmapCount, ref int lightmapNew, ref int[] lightmapMap)
	{
		// Integer division: an odd texture count drops the last texture.
		lightmapNew = data.lightmaps.Length / 2;
		if (lightmapNew <= 0)
		{
			return;
		}
		lightmapMap = new int[lightmapNew];
		LightmapData[] lightmaps = LightmapSettings.lightmaps;
		lightmapCount = lightmaps.Length;
		int emptySlots = 0;
		for (int i = 0; i < lightmapCount; i++)
		{
			if (lightmaps[i].lightmapFar == null)
			{
				emptySlots++;
			}
		}
		// Only pairs that don't fit into empty slots add new slots.
		int slotCount = lightmapCount + ((lightmapNew <= emptySlots) ? 0 : (lightmapNew - emptySlots));
		LightmapData[] newLightmaps = new LightmapData[slotCount];
		int pairIndex = 0;
		for (int j = 0; j < slotCount; j++)
		{
			if (j >= lightmapCount)
			{
				LightmapData lightmapData = new LightmapData();
				lightmapData.lightmapFar = data.lightmaps[pairIndex * 2];
				lightmapData.lightmapNear = data.lightmaps[pairIndex * 2 + 1];
				newLightmaps[j] = lightmapData;
				lightmapMap[pairIndex] = j;
				pairIndex++;
			}
			else if (pairIndex < lightmapNew && lightmaps[j].lightmapFar == null)
			{
				lightmaps[j].lightmapFar = data.lightmaps[pairIndex * 2];
				lightmaps[j].lightmapNear = data.lightmaps[pairIndex * 2 + 1];
				newLightmaps[j] = lightmaps[j];
				lightmapMap[pairIndex] = j;
				pairIndex++;
			}
			else
			{
				newLightmaps[j] = lightmaps[j];
			}
		}
		// Assigning the whole array back is what applies the new slots to the scene.
		LightmapSettings.lightmaps = newLightmaps;
	}

	/// <summary>
	/// For each renderer under the instance, the first unused record with the same instance index
	/// and name sets its lightmap slot and scale/offset.
	/// </summary>
	private void ConnectToLightmaps(GameObject newObj, int instanceIndex, int[] lightmapMap)
	{
		MeshRenderer[] renderers = newObj.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			string meshName = renderers[i].gameObject.name;
			// Drops the last 7 characters, the length of "(Clone)".
			if (meshName.Contains("(Clone)"))
			{
				meshName = meshName.Substring(0, meshName.Length - 7);
			}
			foreach (MeshLightData datum in data.meshLights)
			{
				if (datum.instanceIndex == instanceIndex && meshName == datum.meshGoName && !datum.Applied)
				{
					datum.Applied = true;
					if (datum.lightmapIndex >= 0)
					{
						renderers[i].lightmapScaleOffset = datum.lightmapScaleOffset;
						// The record's index is a bundle pair index, translated to the scene slot
						// chosen in GatherLightmaps.
						renderers[i].lightmapIndex = lightmapMap[datum.lightmapIndex];
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same matching as ConnectToLightmaps, but assigns the record's baked cubemap to the probe.
	/// </summary>
	private void DeployReflectionProbe(GameObject newObj, int instanceIndex)
	{
		ReflectionProbe[] probes = newObj.GetComponentsInChildren<ReflectionProbe>();
		for (int i = 0; i < probes.Length; i++)
		{
			string probeName = probes[i].gameObject.name;
			if (probeName.Contains("(Clone)"))
			{
				probeName = probeName.Substring(0, probeName.Length - 7);
			}
			foreach (ReflectionProbeData reflectionDatum in data.reflectionData)
			{
				if (reflectionDatum.instanceIndex == instanceIndex && probeName == reflectionDatum.probeGoName && !reflectionDatum.Applied)
				{
					reflectionDatum.Applied = true;
					probes[i].bakedTexture = reflectionDatum.bakedTexture;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reads components from the main camera; a missing component is skipped, and missing LUT or
	/// bloom data disables that effect.
	/// </summary>
	private void DeployCameraSettings(AcquiredData data)
	{
		DeluxeTonemapper deluxeTonemapper = Camera.main.gameObject.GetComponent<DeluxeTonemapper>();
		if (deluxeTonemapper != null)
		{
			if (data.lut != null && deluxeTonemapper != null)
			{
				deluxeTonemapper.m_EnableLut0 = data.lut.enableLut;
				deluxeTonemapper.m_Lut0Amount = data.lut.lutAmount;
				deluxeTonemapper.m_Use2DLut = !data.lut.lut3D;
				deluxeTonemapper.m_2DLut0 = data.lut.lookupTexture;
				// Called after the LUT texture and 2D flag are set, so it works on the bundle's
				// values.
				deluxeTonemapper.ConvertAndApply2dLut();
				deluxeTonemapper.m_Mode = data.lut.mode;
				deluxeTonemapper.m_MainCurve.m_WhitePoint = data.lut.white;
				deluxeTonemapper.m_MainCurve.m_BlackPoint = data.lut.black;
				deluxeTonemapper.m_MainCurve.m_ToeStrength = data.lut.toe;
				deluxeTonemapper.m_MainCurve.m_ShoulderStrength = data.lut.shoulder;
				deluxeTonemapper.m_MainCurve.m_LuminositySaturationPoint = data.lut.lumSat;
				deluxeTonemapper.m_MainCurve.m_CrossOverPoint = data.lut.crossOver;
				deluxeTonemapper.m_MainCurve.m_ToeCoef = data.lut.toeCoeff;
				deluxeTonemapper.m_MainCurve.m_ShoulderCoef = data.lut.shoulderCoeff;
			}
			else
			{
				deluxeTonemapper.m_EnableLut0 = false;
			}
		}
		BloomOptimized bloomOptimized = Camera.main.gameObject.GetComponent<BloomOptimized>();
		if (bloomOptimized != null)
		{
			if (data.bloom != null)
			{
				bloomOptimized.enabled = data.bloom.enabled;
				bloomOptimized.threshold = data.bloom.threshold;
				bloomOptimized.intensity = data.bloom.intensity;
				bloomOptimized.blurSize = data.bloom.blurSize;
				bloomOptimized.blurIterations = data.bloom.blurIterations;
				bloomOptimized.blurType = data.bloom.blurType;
			}
			else
			{
				bloomOptimized.enabled = false;
			}
		}
	}
}
