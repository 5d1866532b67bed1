/*
 * A chess piece in which Initialize, Activate, Deactivate and SetPosition go to the base class,
 * while pick-up, put-back, move, capture and captured move nothing, ignore the destination and
 * report completion at once.
 */
using UnityEngine;

public class ChessCharacter : ChessPiece
{
	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Activate()
	{
		base.Activate();
	}

	public override void Deactivate()
	{
		base.Deactivate();
	}

	public override void PickUp()
	{
		PickUpCompleteCallback();
	}

	public override void PutBack()
	{
		PutBackCompleteCallback();
	}

	public override void SetPosition(Vector3 destinationPosition)
	{
		base.SetPosition(destinationPosition);
	}

	public override void Move(Vector3 destinationPosition)
	{
		MoveCompleteCallback();
	}

	public override void Capture(Vector3 destinationPosition)
	{
		CaptureCompleteCallback();
	}

	public override void Captured(Vector3 destinationPosition)
	{
		CapturedCompleteCallback();
	}
}
