/*
 * Describes a board model placed by four locator transforms. Initialize works out the square size
 * and the centre of each of the 64 squares from the squares locators. It builds one table for
 * White's side and a mirrored one for Black's. SquareToPosition and PositionToSquare convert
 * between square indices and world positions through the table SwitchSides last chose. Initialize
 * must be called before those conversions or SquareSize are used.
 */
using UnityEngine;

public class Chessboard : MonoBehaviour {
    [SerializeField] protected string label;
    [SerializeField] protected string token;

    Transform thisTransform;
    Collider thisCollider;

    [SerializeField] Transform frameFrontLeftLocator;
    [SerializeField] Transform frameRearRightLocator;
    [SerializeField] Transform squaresFrontLeftLocator;
    [SerializeField] Transform squaresRearRightLocator;
    enum ChessboardMaterial { Wood, Marble, Metal, Glass, Vinyl, Leather, Stone, Paper };
    [SerializeField] ChessboardMaterial chessboardMaterial;

    [Header("Square Highlights")]
    [SerializeField] Material cursorMaterial;
    [SerializeField] Material hintMoveMaterial;
    [SerializeField] Material lastMoveMaterial;
    [SerializeField] Material selectedPieceMaterial;
    [SerializeField] Material validMovesMaterial;

    Vector3 origin;
    float squareSize;
    /// <summary>
    /// Points at one of the two tables below; SwitchSides and PositionToSquare tell them apart by
    /// reference.
    /// </summary>
    Vector3[] squarePositions;
    Vector3[] squarePositionsWhenWhite = new Vector3[64];
    Vector3[] squarePositionsWhenBlack = new Vector3[64];

    /**
     * Read-Only Properties
     */
    public string Label {
        get { return label; }
    }
    public string Token {
        get { return token; }
    }

    public Transform FrameFrontLeftLocator {
        get { return frameFrontLeftLocator; }
    }
    public Transform FrameRearRightLocator {
        get { return frameRearRightLocator; }
    }
    public Transform SquaresFrontLeftLocator {
        get { return squaresFrontLeftLocator; }
    }
    public Transform SquaresRearRightLocator {
        get { return squaresRearRightLocator; }
    }

    /// <summary>
    /// The frame edge properties return world x or z coordinates of the frame locators, read each
    /// time they are called.
    /// </summary>
    public float FrameFrontEdge {
        get { return frameFrontLeftLocator.position.z; }
    }
    public float FrameLeftEdge {
        get { return frameFrontLeftLocator.position.x; }
    }

    public float FrameRearEdge {
        get { return frameRearRightLocator.position.z; }
    }
    public float FrameRightEdge {
        get { return frameRearRightLocator.position.x; }
    }

    /**
     * Highlight Material Properties
     */
    public Material CursorMaterial {
        get { return cursorMaterial; }
    }
    public Material HintMoveMaterial {
        get { return hintMoveMaterial; }
    }
    public Material LastMoveMaterial {
        get { return lastMoveMaterial; }
    }
    public Material SelectedPieceMaterial {
        get { return selectedPieceMaterial; }
    }
    public Material ValidMovesMaterial {
        get { return validMovesMaterial; }
    }

    public float SquareSize {
        get { return squareSize; }
    }

    /**
     * Public Methods
     */
    public void Initialize() {
        thisTransform = this.transform;
        // Can be null; SetSelectable then does nothing.
        thisCollider = this.GetComponent<Collider>();

        origin = squaresFrontLeftLocator.position;
        // Square size is one eighth of the x distance between the squares locators. For example, a
        // span of 0.4 gives 0.05.
        squareSize = Mathf.Abs(squaresFrontLeftLocator.position.x - squaresRearRightLocator.position.x) / 8.0f;

        // A half-square offset makes each stored position the centre of its square rather than its
        // corner.
        float x = origin.x + squareSize * 0.5f;
        float y = origin.y;
        float z = origin.z + squareSize * 0.5f;

        for (int v = 0; v < 8; v++) {
            for (int h = 0; h < 8; h++) {
                int i = v * 8 + h;
                squarePositionsWhenWhite[i] = new Vector3(x + h * squareSize, y, z + v * squareSize);
                // Black's table is White's reversed, so Black's square 0 holds White's square 63
                // position. This mirrors the board through its centre.
                squarePositionsWhenBlack[64 - i - 1] = squarePositionsWhenWhite[i];
            }
        }

        squarePositions = squarePositionsWhenWhite;
    }

    public void Activate() {
        this.gameObject.SetActive(true);
    }
    public void Deactivate() {
        this.gameObject.SetActive(false);
    }

    public void SetSelectable(bool flag) {
        if (thisCollider == null) {
            return;
        }

        if (flag) {
            thisCollider.enabled = true;
        }
        else {
            thisCollider.enabled = false;
        }
    }

    /// <summary>
    /// Toggles which table the conversions use. Positions already given out are not moved.
    /// </summary>
    public void SwitchSides() {
        if (squarePositions == squarePositionsWhenWhite) {
            squarePositions = squarePositionsWhenBlack;
        }
        else {
            squarePositions = squarePositionsWhenWhite;
        }
    }

    public void SetPosition(Vector3 destinationPosition) {
        thisTransform.position = destinationPosition;
    }

    /**
     * 2nd chessboard
     * 
     *    0  1  2  3  4  5  6  7 x
     * 0  0  1  2  3  4  5  6  7
     * 1  8  9 10 11 12 13 14 15
     * 2 16 17 18 19 20 21 22 23
     * 3 24 25 26 27 28 29 30 31
     * 4 32 33 34 35 36 37 38 39
     * 5 40 41 42 43 44 45 46 47
     * 6 48 49 50 51 52 53 54 55
     * 7 56 57 58 59 60 61 62 63
     * z
     */
    public Vector3 SquareToPosition(int chessSquare) {
        // Throws for indices outside 0 to 63.
        return squarePositions[chessSquare];
    }
    public int PositionToSquare(Vector3 position) {
        // The offset from the squares origin is divided by the square size and truncated. For
        // example, with size 0.05, offsets of 0.12 in x and 0.07 in z give h = 2 and v = 1, so
        // index 10.
        int h = (int)((position.x - origin.x) / squareSize);
        int v = (int)((position.z - origin.z) / squareSize);

        int index = v * 8 + h;

        if (squarePositions == squarePositionsWhenWhite) {
            return index;
        }
        else {
            // Mirrors the index for Black's side; index 10 becomes 53.
            return 64 - index - 1;
        }
    }
}
