/*
 * Draws four flat overlays just above the board: a gaze cursor, a selection highlight and two
 * last-move markers. Each is a quad primitive built in Initialize and then driven through setters.
 * Heights stack the cursor (0.0012) over the selection (0.0011) over the last-move pair (0.0010),
 * so the higher one shows where they overlap. Initialize must run before any setter, since the
 * overlay objects do not exist until then.
 */
using UnityEngine;

public class ChessboardUI : MonoBehaviour
{
	private class SquareOverlay
	{
		private GameObject overlay;
		private Transform overlayTransform;
		private Renderer overlayRenderer;

		private float verticalOffset;

		public void Initialize()
		{
			// A quad faces along its local Z axis, so a 90° turn about X lays it flat; its
			// collider is switched off so gaze raycasts pass through to the board beneath.
			overlay = GameObject.CreatePrimitive(PrimitiveType.Quad);
			overlay.layer = 31;
			overlayTransform = overlay.transform;
			overlayTransform.Rotate(90.0f, 0.0f, 0.0f);

			Collider overlayCollider = overlay.GetComponent<Collider>();
			if (overlayCollider != null)
			{
				overlayCollider.enabled = false;
			}

			overlayRenderer = overlay.GetComponent<Renderer>();
			if (overlayRenderer != null)
			{
				overlayRenderer.useLightProbes = false;
				overlayRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			}

			overlay.SetActive(false);
		}

		public void SetActive(bool value)
		{
			overlay.SetActive(value);
		}

		public void SetVerticalOffset(float value)
		{
			verticalOffset = value;
		}

		/// <summary>
		/// The offset is applied on each call, so a changed offset takes effect only at the next
		/// SetPosition.
		/// </summary>
		public void SetPosition(Vector3 position)
		{
			overlayTransform.position = position + (Vector3.up * verticalOffset);
		}

		public void SetSize(float size)
		{
			// The built-in quad is one unit wide, so size becomes its side length directly.
			overlayTransform.localScale = new Vector3(size, size, size);
		}

		public void SetMaterial(Material material)
		{
			overlayRenderer.material = material;
		}
	}

	private SquareOverlay cursor = new SquareOverlay();
	private SquareOverlay selectionHighlight = new SquareOverlay();
	/// <summary>
	/// Element 0 marks the move's origin square and element 1 its destination.
	/// </summary>
	private SquareOverlay[] lastMoveHighlights = new SquareOverlay[2] { new SquareOverlay(), new SquareOverlay() };

	public GameObject[] buttonObject = new GameObject[64];

	public void Initialize()
	{
		cursor.SetVerticalOffset(0.0012f);
		cursor.Initialize();

		selectionHighlight.SetVerticalOffset(0.0011f);
		selectionHighlight.Initialize();

		lastMoveHighlights[0].SetVerticalOffset(0.0010f);
		lastMoveHighlights[1].SetVerticalOffset(0.0010f);

		lastMoveHighlights[0].Initialize();
		lastMoveHighlights[1].Initialize();
	}

	/// <summary>
	/// Shows every overlay at once, including markers not yet placed, which appear wherever they
	/// were last put.
	/// </summary>
	public void Activate()
	{
		gameObject.SetActive(true);

		cursor.SetActive(true);
		selectionHighlight.SetActive(true);
		SetLastMoveHighlightsActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);

		cursor.SetActive(false);
		selectionHighlight.SetActive(false);
		SetLastMoveHighlightsActive(false);
	}

	public void SetCursorActive(bool value)
	{
		cursor.SetActive(value);
	}

	public void SetCursorPosition(Vector3 position)
	{
		cursor.SetPosition(position);
	}

	public void SetCursorSize(float size)
	{
		cursor.SetSize(size);
	}

	public void SetCursorMaterial(Material material)
	{
		cursor.SetMaterial(material);
	}

	public void SetSelectionHighlightActive(bool value)
	{
		selectionHighlight.SetActive(value);
	}

	public void SetSelectionHighlightPosition(Vector3 position)
	{
		selectionHighlight.SetPosition(position);
	}

	public void SetSelectionHighlightSize(float size)
	{
		selectionHighlight.SetSize(size);
	}

	public void SetSelectionHighlightMaterial(Material material)
	{
		selectionHighlight.SetMaterial(material);
	}

	public void SetLastMoveHighlightsActive(bool value)
	{
		lastMoveHighlights[0].SetActive(value);
		lastMoveHighlights[1].SetActive(value);
	}

	public void SetLastMoveHighlightsPositions(Vector3 positionFrom, Vector3 positionTo)
	{
		lastMoveHighlights[0].SetPosition(positionFrom);
		lastMoveHighlights[1].SetPosition(positionTo);
	}

	public void SetLastMoveHighlightsSize(float size)
	{
		lastMoveHighlights[0].SetSize(size);
		lastMoveHighlights[1].SetSize(size);
	}

	public void SetLastMoveHighlightsMaterial(Material material)
	{
		lastMoveHighlights[0].SetMaterial(material);
		lastMoveHighlights[1].SetMaterial(material);
	}
}
