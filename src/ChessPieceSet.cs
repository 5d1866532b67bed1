/*
 * Holds one chess set set up in the inspector: a label, a token string and one prefab for each of
 * the six piece types in both colours, all read through get-only properties. Activate and
 * Deactivate show or hide the whole GameObject, and Initialize does nothing.
 */
using UnityEngine;

public class ChessPieceSet : MonoBehaviour
{
	[SerializeField]
	private string label;
	public string Label { get { return label; } }

	[SerializeField]
	private string token;
	public string Token { get { return token; } }
	
	/// <summary>
	/// The twelve prefab fields are protected, so subclasses can read or replace them; the getters
	/// hand back whatever was assigned, or null if a slot was left empty.
	/// </summary>
	[SerializeField]
	protected GameObject whitePawnPrefab;
	public GameObject WhitePawnPrefab { get { return whitePawnPrefab; } }
	[SerializeField]
	protected GameObject whiteKnightPrefab;
	public GameObject WhiteKnightPrefab { get { return whiteKnightPrefab; } }
	[SerializeField]
	protected GameObject whiteBishopPrefab;
	public GameObject WhiteBishopPrefab { get { return whiteBishopPrefab; } }
	[SerializeField]
	protected GameObject whiteRookPrefab;
	public GameObject WhiteRookPrefab { get { return whiteRookPrefab; } }
	[SerializeField]
	protected GameObject whiteQueenPrefab;
	public GameObject WhiteQueenPrefab { get { return whiteQueenPrefab; } }
	[SerializeField]
	protected GameObject whiteKingPrefab;
	public GameObject WhiteKingPrefab { get { return whiteKingPrefab; } }

	[SerializeField]
	protected GameObject blackPawnPrefab;
	public GameObject BlackPawnPrefab { get { return blackPawnPrefab; } }
	[SerializeField]
	protected GameObject blackKnightPrefab;
	public GameObject BlackKnightPrefab { get { return blackKnightPrefab; } }
	[SerializeField]
	protected GameObject blackBishopPrefab;
	public GameObject BlackBishopPrefab { get { return blackBishopPrefab; } }
	[SerializeField]
	protected GameObject blackRookPrefab;
	public GameObject BlackRookPrefab { get { return blackRookPrefab; } }
	[SerializeField]
	protected GameObject blackQueenPrefab;
	public GameObject BlackQueenPrefab { get { return blackQueenPrefab; } }
	[SerializeField]
	protected GameObject blackKingPrefab;
	public GameObject BlackKingPrefab { get { return blackKingPrefab; } }

	public void Initialize()
	{
	}

	/// <summary>
	/// Hiding this GameObject also hides all of its children.
	/// </summary>
	public void Activate()
	{
		gameObject.SetActive (true);
	}

	public void Deactivate()
	{
		gameObject.SetActive (false);
	}
}
