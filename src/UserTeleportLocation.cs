/*
 * Forms a tree of teleport points from the scene hierarchy. A location with direct child locations
 * hands off to its selected child, and a leaf returns its own transform. Initialize builds the
 * tree recursively and must run before the locator methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserTeleportLocation:MonoBehaviour
{
	[SerializeField]
	protected string label;
	[SerializeField]
	protected string token;
	
	protected Transform thisTransform;

	public string Label
	{
		get { return label; }
	}

	public string Token
	{
		get { return token; }
	}

	List<UserTeleportLocation> nestedUserTeleportLocations = new List<UserTeleportLocation>();
	
	int currentLocationIndex;
	
	public void Initialize()
	{
		thisTransform = gameObject.transform;
		
		// The search includes inactive objects and all descendants, so the checks below keep only
		// direct children. Deeper levels are built when each child initializes.
		UserTeleportLocation[] childTeleportLocations = gameObject.GetComponentsInChildren<UserTeleportLocation>( true );
			
		foreach( UserTeleportLocation location in childTeleportLocations )
		{
			// skip this object
			if( location == this )
				continue;
			
			// make sure this is an immediate child
			if( location.gameObject.transform.parent != gameObject.transform )
				continue;
			
			location.Initialize();
			nestedUserTeleportLocations.Add( location );
		}
	}
	
	
	public Transform GetLocator()
	{
		// Descends through the selected child at each level until it reaches a leaf.
		if( nestedUserTeleportLocations.Count > 0 )
		{
			return nestedUserTeleportLocations[ currentLocationIndex ].GetLocator();
		}
		
		return thisTransform;
	}
	
	public Transform GetNextLocator()
	{
		// Only this level's index advances, wrapping to 0; with three children, index 2 steps to
		// 0. Deeper levels keep their selection.
		if( nestedUserTeleportLocations.Count > 0 )
		{
			currentLocationIndex++;
			
			if( currentLocationIndex >= nestedUserTeleportLocations.Count )
			{
				currentLocationIndex = 0;
			}
			
			return nestedUserTeleportLocations[ currentLocationIndex ].GetLocator();
		}	
		
		return thisTransform;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.grey;
		Gizmos.DrawWireSphere( transform.position, 0.04f );
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere( transform.position, 0.04f );
	}
}
