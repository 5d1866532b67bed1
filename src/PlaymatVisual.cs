/*
 * Shows or hides the playmat object, moves it, and switches its collider on or off.
 */
using UnityEngine;


public class PlaymatVisual: MonoBehaviour
{
	private Transform thisTransform;
	private Collider thisCollider;
	
	/// <summary>
	/// Call this first, since SetSelectable and SetPosition use these cached fields.
	/// </summary>
	public void Initialize()
	{
		thisTransform = transform;
		thisCollider = GetComponent<Collider>();
	}

	public void Activate()
	{
		gameObject.SetActive( true );
	}
	
	public void Deactivate()
	{
		gameObject.SetActive( false );
	}
	
	public void SetSelectable( bool flag )
	{
		if( flag )
		{
	    	thisCollider.enabled = true;
		}
		else
		{
	    	thisCollider.enabled = false;
		}
	}
	
	public void SetPosition( Vector3 destinationPosition )
	{
		thisTransform.position = destinationPosition;
	}
}
