using UnityEngine;
// ModalAvatarSelectionMenu: Provide visual interface for selecting player avatar
public class ModalWindowAvatarSelection : ModalWindow {

    [SpaceAttribute(10)]

    public AvatarManager avatarManager;
    public Vector3 maskPositionOffset = new Vector3(0f, 0f, 0f);

    private int avatarIndex;
    private GameObject maskPreview;

    public override void Initialize() {
        base.Initialize();

        // A missing key reads as 0, so the first avatar is the default.
        this.avatarIndex = PlayerPrefs.GetInt("Platform_Setting_AvatarIndex");

        // Find AvatarManager object if it hasn't already been set
        if (avatarManager == null) {
            this.avatarManager = AvatarManager.FindObjectOfType<AvatarManager>();
        }
        if ( avatarManager == null ) {
            Debug.LogError("ModalWindowAvatarSelection: AvatarManager object not found.");
        }
    }

    public override void Show() {
        base.Show();

        this.DisplayMask(this.avatarIndex);
    }

    // OnNextButtonPressed: Call by UI to cycle to next avatar
    public void OnNextButtonPressed() {
        // GetAvatarCount must be positive, because a count of 0 makes the modulo throw. With 5
        // avatars, index 4 wraps to 0.
        this.avatarIndex = (this.avatarIndex + 1) % this.avatarManager.GetAvatarCount();
        this.DisplayMask(this.avatarIndex);
    }

    // OnPreviousButtonPressed: Call by UI to cycle to previous avatar
    public void OnPreviousButtonPressed() {
        int avatarCount = this.avatarManager.GetAvatarCount();
        // The C# remainder keeps the sign of the dividend. With 5 avatars, -1 % 5 is -1, and
        // adding the count gives 4.
        this.avatarIndex = (this.avatarIndex - 1) % avatarCount;
        if ( this.avatarIndex < 0) {
            this.avatarIndex += avatarCount;
        }
        this.DisplayMask(this.avatarIndex);
    }

    // OnConfirmButtonPressed: Call by UI to confirm player avatar selection
    public void OnConfirmButtonPressed() {
        avatarManager.ActivateAvatar(avatarIndex);
        // The choice is saved only on confirm. Cancel saves nothing.
        PlayerPrefs.SetInt("Platform_Setting_AvatarIndex", avatarIndex);
        HideMask();
        this.Hide();
    }

    // OnCancelButtonPressed: Call by UI to cancel player avatar selection
    public void OnCancelButtonPressed() {
        // The next Show previews the saved avatar again, not the one browsed to.
        this.avatarIndex = PlayerPrefs.GetInt("Platform_Setting_AvatarIndex");
        HideMask();
        this.Hide();
    }

    private void DisplayMask(int maskIndex) {
        if ( this.maskPreview != null ) {
            // Destroy takes effect at the end of the frame, so the old preview can coexist with
            // the new one for the rest of this frame.
            Destroy(this.maskPreview);
        }

        Vector3 chessUIScale = this.gameObject.transform.lossyScale;
        // Dividing by the window's world scale makes maskPositionOffset a world-space distance.
        // With scale 0.01 and offset (0, 0.5, 1), the local position becomes (0, 50, 100).
        Vector3 maskPositionScaleAdjust = new Vector3(1 / chessUIScale.x, 1 / chessUIScale.y, 1 / chessUIScale.z);

        Vector3 maskOffset = this.maskPositionOffset;
        maskOffset.Scale(maskPositionScaleAdjust);

        this.maskPreview = new GameObject("Mask");
        this.maskPreview.transform.parent = this.gameObject.transform;
        this.maskPreview.transform.localPosition = maskOffset;
        this.maskPreview.transform.localRotation = Quaternion.identity;

        this.maskPreview.transform.Rotate(0.0f, 180.0f, 0.0f);

        GameObject maskPrefab = avatarManager.GetAvatarPrefab(maskIndex);
        // Only the object holding the prefab's first Renderer is copied, not the whole prefab.
        GameObject maskDuplicate = Instantiate(maskPrefab.GetComponentInChildren<Renderer>().gameObject);
        maskDuplicate.transform.parent = this.maskPreview.transform;
        maskDuplicate.transform.localPosition = Vector3.zero;
        maskDuplicate.transform.localRotation = Quaternion.identity;
    }

    private void HideMask() {
        if ( this.maskPreview != null ) {
            Destroy(this.maskPreview);
        }
    }
}
