/*
 * Manages the opponent's avatar in a networked chess match. Initialize collects the scene's Avatar
 * components, subscribes to peer connect and disconnect events and to chess-game callbacks, and
 * creates the opponent root and the mouth object; it must run before any other method. When a peer
 * connects, the local avatar index and player pose are sent once, and a coroutine then streams the
 * camera's head pose at a fixed interval. When settings arrive from the opponent, a copy of the
 * matching prefab's renderer object is placed under the opponent root. Each incoming head pose
 * sets a blend target that Update interpolates toward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;


public class AvatarManager : MonoBehaviour
{

    /// <summary>
    /// Avatar IDs index this list modulo its count. The local currentAvatarIndex is sent to the
    /// peer, and the peer's ID selects the prefab used for the opponent.
    /// </summary>
    [SerializeField] private List<GameObject> avatarPrefabs = new List<GameObject>();

    private List<Avatar> avatars;
    private Transform currentCamera;
    /// <summary>
    /// Keyed by Token, so when two scene avatars share a token, only the first one found is kept.
    /// </summary>
    private Dictionary<string, Avatar> avatarDictionary = new Dictionary<string, Avatar>();

    public GameObject AiBot;

    /// <summary>
    /// Serves as both the send interval of the head-pose coroutine and the length of each pose
    /// blend, so a blend ends just as the next pose should arrive.
    /// </summary>
    public float networkUpdateFrequency = 0.2f;

    private Transform otherAvatarRoot;
    /// <summary>
    /// The opponent's spawned avatar. It stays null until the first settings message, and the pose
    /// and visibility methods return early while it is null.
    /// </summary>
    private GameObject avatarToReposition;
    private int currentAvatarIndex;
    private float avatarSmoothingStartTime;
    private Vector3 avatarStartPosition, avatarTargetPosition;
    private Quaternion avatarStartRotation, avatarTargetRotation;
    /// <summary>
    /// Created once in Initialize, and the same enumerator instance is passed to StartCoroutine and
    /// StopCoroutine.
    /// </summary>
    private IEnumerator networkUpdateCoroutine;
    private Main mainApplication;
    private ChessGame chessGame;
    private GameObject mouthObject;

    public void Initialize(Transform camera)
    {
        currentCamera = camera;

        // find the manually-instantiated avatars in the scene
        avatars = new List<Avatar>();

        Avatar[] manualAvatars = (Avatar[])FindObjectsOfType(typeof(Avatar));

        foreach (Avatar avatar in manualAvatars)
        {
            // Avatars with an empty token or an already registered token are skipped, so each
            // token maps to exactly one initialized avatar.
            if (avatar.Token.Length == 0)
                continue;
            if (avatarDictionary.ContainsKey(avatar.Token))
                continue;

            avatarDictionary.Add(avatar.Token, avatar);
            avatars.Add(avatar);

            avatar.Initialize();
            avatar.Deactivate();
        }

        networkUpdateCoroutine = NetworkContinuousAvatarInfo();
        // PlayerPrefs.GetInt returns 0 when the key is missing, so the first run uses avatar index
        // 0.
        currentAvatarIndex      = PlayerPrefs.GetInt("Platform_Setting_AvatarIndex");
        
        if (mainApplication == null)
        {
            mainApplication = FindObjectOfType<Main>();
        }
        OculusPlatform oculusPlatform = mainApplication.GetComponent<OculusPlatform>();

        oculusPlatform.OnP2PDisconnect += HandleP2PDisconnect;
        oculusPlatform.OnP2PConnectAsHost += HandleP2PConnect;
        oculusPlatform.OnP2PConnectAsGuest += HandleP2PConnect;

        chessGame = FindObjectOfType<ChessGame>();

        chessGame.RegisterOpponentHeadPoseUpdateCallback(ReceiveAvatarTransform);
        chessGame.RegisterOpponentAvatarSettingsCallback(ReceiveAvatarSettings);

        chessGame.RegisterCallbackSingleplayerGameStarted(SinglePlayerGameStarted);
        chessGame.RegisterCallbackSingleplayerGameEnded(SinglePlayerGameEnded);

        // ReceiveAvatarSettings places this root at the opponent's player position, and the
        // opponent's head pose is then applied in local coordinates beneath it.
        GameObject avatarRoot = new GameObject("AvatarRoot");
        avatarRoot.transform.parent = transform;
        otherAvatarRoot = avatarRoot.transform;
        // Created without a parent. SetOpponentAvatar moves it onto each new opponent avatar.
        mouthObject = new GameObject("AvatarMouth");
    }

    /// <summary>
    /// Removes the peer-connection handlers and the pose and settings callbacks that Initialize
    /// added.
    /// </summary>
    public void Dispose()
    {
        OculusPlatform oculusPlatform = mainApplication.GetComponent<OculusPlatform>();

        oculusPlatform.OnP2PDisconnect      -= HandleP2PDisconnect;
        oculusPlatform.OnP2PConnectAsHost   -= HandleP2PConnect;
        oculusPlatform.OnP2PConnectAsGuest  -= HandleP2PConnect;

        chessGame.RemoveOpponentHeadPoseUpdateCallback(ReceiveAvatarTransform);
        chessGame.RemoveOpponentAvatarSettingsCallback(ReceiveAvatarSettings);
    }

    /// <summary>
    /// Stores the index and sends it right away with the current player pose, so the peer swaps its
    /// copy of this player's avatar.
    /// </summary>
    public void ActivateAvatar(int index)
    {
        currentAvatarIndex = index;

		NetworkAvatarSettings(mainApplication.GetPlayerLocation(), mainApplication.GetPlayerRotation());
    }

    public GameObject GetAvatarPrefab(int index)
    {
        if (avatarPrefabs.Count == 0)
            return null;

        // Example: with 3 prefabs, ID 5 selects prefab 5 % 3 = 2.
        int wrappedIndex = index % avatarPrefabs.Count;
        return avatarPrefabs[wrappedIndex];
    }

    public int GetAvatarCount()
    {
        return avatarPrefabs.Count;
    }

    public GameObject GetMouthObject()
    {
        return mouthObject;
    }

    /// <summary>
    /// Does nothing when no AudioSource is attached to the mouth object.
    /// </summary>
    public void SetOpponentMicrophoneMute(bool value)
    {
        AudioSource mouthAudioSource = mouthObject.GetComponent<AudioSource>();

        if (mouthAudioSource != null)
        {
            mouthAudioSource.mute = value;
        }
    }

    public void ReceiveAvatarTransform(Vector3 otherAvatarPosition, Quaternion otherAvatarRotation)
    {
        if (avatarToReposition == null)
            return;

        // The blend starts from wherever the avatar is now, not from the previous target, so a
        // pose that arrives early does not make the avatar snap.
        avatarStartRotation = avatarToReposition.transform.localRotation;
        avatarStartPosition = avatarToReposition.transform.localPosition;

        avatarTargetRotation = otherAvatarRotation;
        avatarTargetPosition = otherAvatarPosition;

        // Setting this to the current time resets the interpolation factor in
        // UpdateAvatarTransform to 0.
        avatarSmoothingStartTime = Time.time;
    }

    private void ReceiveAvatarSettings(int otherAvatarID, Vector3 otherPlayerPosition, Quaternion otherPlayerRotation)
    {
        // The model is swapped first, then the whole opponent root is moved to the opponent's
        // player pose.
        SetOpponentAvatar(otherAvatarID);

        otherAvatarRoot.position = otherPlayerPosition;
        otherAvatarRoot.rotation = otherPlayerRotation;
    }

    private void UpdateAvatarTransform()
    {
        if (avatarToReposition == null)
            return;

        // Example: with an interval of 0.2 s, 0.1 s after a pose arrives t is 0.5 and the avatar
        // is halfway there. Lerp and Slerp clamp t to 1, so the avatar then stays on the target.
        float t = (Time.time - avatarSmoothingStartTime) / networkUpdateFrequency;

        Vector3 targetPosition  = Vector3.Lerp(avatarStartPosition, avatarTargetPosition, t);
        Quaternion targetRotation = Quaternion.Slerp(avatarStartRotation, avatarTargetRotation, t);

        avatarToReposition.transform.localPosition  = targetPosition;
        avatarToReposition.transform.localRotation  = targetRotation;
    }

    private void ResetAvatarVisibility()
    {
        if (avatarToReposition == null)
            return;

        avatarToReposition.SetActive(false);
    }

    private void HandleP2PConnect(NetworkingPeer peer)
    {
        // Hides any previous opponent avatar, sends this player's settings once, and starts
        // streaming head poses.
        ResetAvatarVisibility();

        NetworkAvatarSettings(mainApplication.GetPlayerLocation(), mainApplication.GetPlayerRotation());

        StartCoroutine(networkUpdateCoroutine);

        return;
    }

    private void HandleP2PDisconnect(NetworkingPeer peer)
    {
        ResetAvatarVisibility();
        StopCoroutine(networkUpdateCoroutine);
        return;
    }

    private void Update()
    {
        UpdateAvatarTransform();
        return;
    }

    private IEnumerator NetworkContinuousAvatarInfo()
    {
        // Sends the camera's local pose once per interval until StopCoroutine is called from
        // HandleP2PDisconnect.
        while (true)
        {
            chessGame.SendUserHeadPose(currentCamera.transform.localPosition, currentCamera.transform.localRotation);
            yield return new WaitForSeconds(networkUpdateFrequency);
        }
    }

    /// <summary>
    /// Resends the avatar index together with the new root pose whenever the local player's root
    /// moves.
    /// </summary>
    public void PlayerRootTransformChanged(Vector3 playerPos, Quaternion playerRot)
    {
        NetworkAvatarSettings(playerPos, playerRot);
    }

    private void NetworkAvatarSettings(Vector3 playerPos, Quaternion playerRot)
    {
        chessGame.SendUserAvatarSettings(currentAvatarIndex, playerPos, playerRot);
    }

    public void SetOpponentAvatar(int avatarID)
    {
        // Detaches the mouth first because Destroy also removes children, which would destroy the
        // mouth along with the old avatar.
        mouthObject.transform.parent = null;

        Vector3 avatarPos       = Vector3.zero;
        Quaternion avatarRot    = Quaternion.identity;

        // Keeps the old avatar's local pose so that swapping models does not jump the head back to
        // the root origin.
        if (avatarToReposition != null)
        {
            avatarPos = avatarToReposition.transform.localPosition;
            avatarRot = avatarToReposition.transform.localRotation;
        }

        Destroy(avatarToReposition);

        GameObject avatarPrefab = GetAvatarPrefab(avatarID);

        // Only the GameObject of the first Renderer found in the prefab, which may be the root
        // itself, is instantiated, not the whole prefab.
        avatarToReposition = Instantiate(avatarPrefab.GetComponentInChildren<Renderer>().gameObject);
        avatarToReposition.transform.parent = otherAvatarRoot;
        avatarToReposition.transform.localPosition = avatarPos;
        avatarToReposition.transform.localRotation = avatarRot;

        // The mouth is placed at the new avatar's origin so that its audio follows the opponent's
        // head.
        mouthObject.transform.parent = avatarToReposition.transform;
        mouthObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The optional AI bot is shown only for the length of a single-player game.
    /// </summary>
    private void SinglePlayerGameStarted()
    {
        if(AiBot != null)
        {
            AiBot.SetActive(true);
        }
    }

    private void SinglePlayerGameEnded()
    {
        if(AiBot != null)
        {
            AiBot.SetActive(false);
        }
    }
}
