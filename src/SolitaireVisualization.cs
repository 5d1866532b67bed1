using UnityEngine;


/// <summary>
/// Provides Initialize and Reset methods, both with empty bodies.
/// </summary>
public class SolitaireVisualization: MonoBehaviour
{
	public void Initialize()
	{

	}
	
	public void Reset()
	{

	}
}
