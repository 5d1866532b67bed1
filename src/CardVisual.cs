/*
 * Wraps a card object in the scene. It holds the card's inspector-set suit and rank, shows or
 * hides the object, moves it, and toggles whether its collider can be hit.
 */
using UnityEngine;


public class CardVisual: MonoBehaviour
{
	private Transform thisTransform;
	private Collider thisCollider;
	
	[SerializeField]
	CardModel.Suit suit;
	[SerializeField]
	CardModel.Rank rank;
	
	public CardModel.Suit Suit
	{
		get { return suit; }
	}

	public CardModel.Rank Rank
	{
		get { return rank; }
	}


	/// <summary>
	/// Must run before SetSelectable or SetPosition, which use these cached references.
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
