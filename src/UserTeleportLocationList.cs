/*
 * Holds the top level of teleport locations: the direct child UserTeleportLocation objects, cycled
 * by index and also reachable by token. GetNextLocator advances this list, while
 * GetNextVantagePoint advances inside the current location. Every locator method returns null when
 * no locations were found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class UserTeleportLocationList: MonoBehaviour
{
	[SerializeField]
	protected string label;
	[SerializeField]
	protected string token;
	
	public string Label
	{
		get { return label; }
	}

	public string Token
	{
		get { return token; }
	}

	List< UserTeleportLocation > userTeleportLocations = new List< UserTeleportLocation >();
	Dictionary< string, UserTeleportLocation > userTeleportLocationDictionary = new Dictionary< string, UserTeleportLocation >();
	
	int currentLocationIndex;
	
	public void Initialize()
	{
		// There is no self-skip here; the parent check alone excludes this object, which is never
		// its own child.
		UserTeleportLocation[] childTeleportLocations = gameObject.GetComponentsInChildren<UserTeleportLocation>( true );
			
		foreach( UserTeleportLocation location in childTeleportLocations )
		{			
			// make sure this is an immediate child
			if( location.gameObject.transform.parent != gameObject.transform )
				continue;
			
			location.Initialize();
			// Every direct child joins the cycle, but only those with a non-empty token enter the
			// dictionary. For a repeated token, the first child found keeps the key.
			userTeleportLocations.Add( location );
			
			// add user teleport locations with token ids to a dictionary
			if( location.Token.Length == 0 )
				continue;
			
			if( userTeleportLocationDictionary.ContainsKey( location.Token ) )
				continue;
			
			userTeleportLocationDictionary.Add( location.Token, location );
		}
	}
	
	
	public Transform GetLocator()
	{
		if( userTeleportLocations.Count > 0 )
		{
			return userTeleportLocations[ currentLocationIndex ].GetLocator();
		}
		
		return null;
	}
	
	public Transform GetNextLocator()
	{
		if( userTeleportLocations.Count > 0 )
		{
			currentLocationIndex++;
			
			// Wraps to the first location after the last; with two locations, index 1 steps back
			// to 0.
			if( currentLocationIndex >= userTeleportLocations.Count )
			{
				currentLocationIndex = 0;
			}
			
			return userTeleportLocations[ currentLocationIndex ].GetLocator();
		}	
		
		return null;
	}
	
	/// <summary>
	/// Selecting by token also moves currentLocationIndex to that location, so the next
	/// GetNextLocator continues from it. An unknown token returns null and leaves the index
	/// unchanged.
	/// </summary>
	public Transform GetLocator( string token )
	{
		if( userTeleportLocationDictionary.ContainsKey( token ) )
		{
			UserTeleportLocation location = userTeleportLocationDictionary[ token ];
			
			for( int i=0; i<userTeleportLocations.Count; i++ )
			{
				if( userTeleportLocations[ i ] == location )
				{
					currentLocationIndex = i;
					break;
				}
			}
			
			return location.GetLocator();
		}
		
		return null;
	}
	
	public Transform GetNextVantagePoint()
	{
		if( userTeleportLocations.Count > 0 )
		{
			// Advances the current location's own children and leaves this list's index where it
			// is.
			return userTeleportLocations[ currentLocationIndex ].GetNextLocator();
		}	
		
		return null;
	}
}
