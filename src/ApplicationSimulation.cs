/*
 * Base simulation component: Initialize, Reset and Dispose are empty hooks for subclasses, while
 * Activate and Deactivate switch the whole game object on or off.
 */
using UnityEngine;

public class ApplicationSimulation : MonoBehaviour
{
	#region UNITY_INHERITANCE
	#endregion
	#region PUBLIC_INTERFACE
	public virtual void Initialize()
	{
	}

	public virtual void Reset()
	{
	}

	public virtual void Dispose()
	{
	}

	public virtual void Activate()
	{
		this.gameObject.SetActive( true );
	}

	public virtual void Deactivate()
	{
		this.gameObject.SetActive( false );
	}
	#endregion
	#region IMPLEMENTATION
	#endregion
}
