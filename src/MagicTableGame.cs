/*
 * Base class for a table game. It toggles the game object on Activate and Deactivate, and passes
 * game events to subscribers. Most events are private, so listeners attach through the Register
 * and Unregister methods. Each is raised by a trigger method that checks for no listeners first.
 * Subclasses override the virtual lifecycle methods, and most of those are empty here.
 */
using UnityEngine;
using Oculus.Platform.Models;

public class MagicTableGame : MonoBehaviour {
    [SerializeField] protected string label;
    [SerializeField] protected string token;

    protected Transform thisTransform;

    /**
     * Game delegate callbacks
     */
    public event System.Action OnQuit;

    /// <summary>
    /// Private events can only be raised inside this class, so subclasses trigger them through the
    /// public virtual methods below.
    /// </summary>
    event System.Action<bool> OnMultiplayerGameStarted;

    event System.Action OnMultiplayerGameEnded;

    event System.Action OnSingleplayerGameStarted;

    event System.Action OnSingleplayerGameEnded;

    event System.Action OnGameReset;

    event System.Action<ulong> OnDisconnectFromUser;

    /**
     * Game Properties.
     */
    public string Label {
        get { return label; }
    }
    public string Token {
        get { return token; }
    }

    public virtual void Initialize() {
        thisTransform = this.gameObject.transform;
    }

    /**
     * MonoBehavior methods
     */
    public virtual void Reset() {
        // Raises OnGameReset. Unity also calls a method named Reset in the editor when the
        // component is first added or reset.
        if (OnGameReset != null) {
            OnGameReset();
        }
    }
    public virtual void Destroy() {

    }
    public virtual void Activate() {
        this.gameObject.SetActive(true);
    }
    public virtual void Deactivate() {
        this.gameObject.SetActive(false);
    }
    public virtual void Suspend() {
    }
    public virtual void Resume() {
    }
    public virtual void NewGame() {
    }
    public virtual void StartGame() {
    }
    public virtual void Quit() {
        if (OnQuit != null) {
            OnQuit();
        }
    }

    /**
     * Register/Unregister delegate callbacks
     */
    public void RegisterCallbackMultiplayerGameStarted(System.Action<bool> callbackFunction) {
        // Adding the same callback twice makes it run twice per event, and each Unregister call
        // removes one copy.
        OnMultiplayerGameStarted += callbackFunction;
    }
    public void RegisterCallbackMultiplayerGameEnded(System.Action callbackFunction) {
        OnMultiplayerGameEnded += callbackFunction;
    }
    public void RegisterCallbackSingleplayerGameStarted(System.Action callbackFunction) {
        OnSingleplayerGameStarted += callbackFunction;
    }
    public void RegisterCallbackSingleplayerGameEnded(System.Action callbackFunction) {
        OnSingleplayerGameEnded += callbackFunction;
    }
    public void RegisterCallbackDisconnectFromUser(System.Action<ulong> callbackFunction) {
        OnDisconnectFromUser += callbackFunction;
    }
    public void RegisterCallbackGameReset(System.Action callbackFunction) {
        OnGameReset += callbackFunction;
    }

    public void UnregisterCallbackMultiplayerGameStarted(System.Action<bool> callbackFunction) {
        OnMultiplayerGameStarted -= callbackFunction;
    }
    public void UnregisterCallbackMultiplayerGameEnded(System.Action callbackFunction) {
        OnMultiplayerGameEnded -= callbackFunction;
    }
    public void UnregisterCallbackSingleplayerGameStarted(System.Action callbackFunction) {
        OnSingleplayerGameStarted -= callbackFunction;
    }
    public void UnregisterCallbackSingleplayerGameEnded(System.Action callbackFunction) {
        OnSingleplayerGameEnded -= callbackFunction;
    }
    public void UnregisterCallbackDisconnectFromUser(System.Action<ulong> callbackFunction) {
        OnDisconnectFromUser -= callbackFunction;
    }
    public void UnregisterCallbackGameReset(System.Action callbackFunction) {
        OnGameReset -= callbackFunction;
    }

    /**
     * Game trigger events
     */
    public virtual void StartSinglePlayerGame() {
        SingleplayerGameStarted();
    }
    public virtual void EndSinglePlayerGame() {
        SingleplayerGameEnded();
    }

    void MultiplayerGameStarted(bool host) {
        if (OnMultiplayerGameStarted != null) {
            OnMultiplayerGameStarted(host);
        }
    }
    void MultiplayerGameEnded() {
        if (OnMultiplayerGameEnded != null) {
            OnMultiplayerGameEnded();
        }
    }
    void SingleplayerGameStarted() {
        if (OnSingleplayerGameStarted != null) {
            OnSingleplayerGameStarted();
        }
    }
    void SingleplayerGameEnded() {
        if (OnSingleplayerGameEnded != null) {
            OnSingleplayerGameEnded();
        }
    }
    void DisconnectFromUser(ulong userID) {
        if (OnDisconnectFromUser != null) {
            OnDisconnectFromUser(userID);
        }
    }

    /**
     * Multiplayer methods
     */
    public virtual void StartMultiplayerGame(bool host) {
        MultiplayerGameStarted(host);
    }

    /// <summary>
    /// This overload only calls Reset, which raises OnGameReset; it does not raise
    /// OnMultiplayerGameStarted.
    /// </summary>
    public virtual void StartMultiplayerGame(OculusPlatformNet P2P, NetworkingPeer peer, bool host) {
        this.Reset();
    }
    public virtual void ExitMultiplayerGame() {
        MultiplayerGameEnded();
    }
    
    /// <summary>
    /// A null peer is ignored; otherwise its ID is passed to OnDisconnectFromUser listeners.
    /// </summary>
    public virtual void DisconnectFromOpponent(NetworkingPeer peer) {
        if (peer == null) {
            return;
        }

        DisconnectFromUser(peer.ID);
    }
}
