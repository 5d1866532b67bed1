/*
 * Represents a chess piece with a serialized color and type. It moves its own transform for
 * pick-up, put-back, move, capture and being captured. Each action changes the position at once
 * and then raises its matching completion event, so listeners run inside the same call. Initialize
 * must run first, because the movement methods use the cached transform.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChessPiece : MonoBehaviour
{
	/// <summary>
	/// Null until Initialize runs, so PickUp, PutBack and SetPosition throw NullReferenceException
	/// if called earlier.
	/// </summary>
	private Transform			thisTransform;
	private Collider			thisCollider;

	public ChessConstants.PieceColor	Color
	{
		get { return color; }
	}

	[SerializeField]
	private ChessConstants.PieceColor		color;

	public ChessConstants.PieceType	Type
	{
		get { return type; }
	}

	[SerializeField]
	private ChessConstants.PieceType		type;

	public event Action						OnPickUpComplete;
	public event Action						OnPutBackComplete;
	public event Action						OnMoveComplete;
	public event Action						OnCaptureComplete;
	public event Action						OnCapturedComplete;

	public virtual void		Initialize()
	{
		thisTransform	= transform;
		// Stays null if the object has no Collider, in which case SetSelectable does nothing.
		thisCollider	= GetComponent<Collider>();
	}

	public virtual void		Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void		Deactivate()
	{
		gameObject.SetActive(false);
	}

	public virtual void		SetSelectable(bool flag)
	{
		if (thisCollider == null)
		{
			return;
		}

		if (flag)
		{
			thisCollider.enabled	= true;
		}
		else
		{
			thisCollider.enabled	= false;
		}
	}

	protected void PickUpCompleteCallback()
	{
		if (OnPickUpComplete != null)
		{
			OnPickUpComplete();
		}
	}

	protected void PutBackCompleteCallback()
	{
		if (OnPutBackComplete != null)
		{
			OnPutBackComplete();
		}
	}

	public virtual void		PickUp()
	{
		// Raises the piece 0.025 world units and PutBack lowers it by the same amount, so paired
		// calls restore its height, but two PickUp calls in a row leave it 0.05 higher.
		thisTransform.position	+= Vector3.up * 0.025f;
		PickUpCompleteCallback();
	}

	public virtual void		PutBack()
	{
		thisTransform.position	+= Vector3.down * 0.025f;
		PutBackCompleteCallback();
	}

	protected void MoveCompleteCallback()
	{
		if (OnMoveComplete != null)
		{
			OnMoveComplete();
		}
	}

	protected void CaptureCompleteCallback()
	{
		if (OnCaptureComplete != null)
		{
			OnCaptureComplete();
		}
	}

	protected void CapturedCompleteCallback()
	{
		if (OnCapturedComplete != null)
		{
			OnCapturedComplete();
		}
	}

	public virtual void		SetPosition(Vector3 destinationPosition)
	{
		thisTransform.position	= destinationPosition;
	}

	public virtual void		Move(Vector3 destinationPosition)
	{
		SetPosition(destinationPosition);
		MoveCompleteCallback();
	}

	/// <summary>
	/// Capture and Captured do the same thing and differ only in which event they raise.
	/// </summary>
	public virtual void		Capture(Vector3 destinationPosition)
	{
		SetPosition(destinationPosition);
		CaptureCompleteCallback();
	}

	public virtual void		Captured(Vector3 destinationPosition)
	{
		SetPosition(destinationPosition);
		CapturedCompleteCallback();
	}
}
