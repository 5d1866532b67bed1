/*
 * Base UI component with empty Initialize, Reset and Dispose hooks to override; Activate and
 * Deactivate set the game object's active state.
 */
using UnityEngine;

public class ApplicationUI : MonoBehaviour
{
	#region UNITY_INHERITANCE
	void Update()
	{
	}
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
