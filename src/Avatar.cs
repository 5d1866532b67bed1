/*
 * Base avatar that exposes its serialized label and token read-only and caches its transform in
 * Initialize, which Start calls. Subclasses overriding Initialize must call the base version, or
 * thisTransform stays null.
 */
using UnityEngine;

public class Avatar : MonoBehaviour
{
	#region FIELDS
	[SerializeField]
	protected string label;

	[SerializeField]
	protected string token;

	/// <summary>
	/// Null until Initialize runs; AIMaskAvatar reads it every Update.
	/// </summary>
	protected Transform thisTransform;
	#endregion
	#region PROPERTIES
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
	#endregion
	#region UNITY_INHERITANCE
	void Start()
	{
		// Support immediate lifecycle
		Initialize();
	}
	#endregion
	#region PUBLIC_INTERFACE
	public virtual void Initialize()
	{
		thisTransform = gameObject.transform;
	}

	public virtual void Activate()
	{
		gameObject.SetActive( true );
	}

	public virtual void Deactivate()
	{
		gameObject.SetActive( false );
	}
	#endregion
}
