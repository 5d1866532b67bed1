/*
 * Runs a chess session on top of MagicTableGame. Initialize collects the simulation, visualization
 * and UI components on this object and the board and piece-set managers from the scene, then links
 * them together. A move the user makes reaches Move through the chessUI.OnMove event and is passed
 * to the selected opponent. Replies come back through a coroutine that polls every 0.1 seconds: it
 * either takes the internal AI's move after a random delay or reads network packets from a human
 * peer, and it applies the move with chessUI.Move. Draw, resignation, avatar and head pose
 * messages from the peer are converted and raised again as this class's own events. Initialize
 * must run before the other methods, which use the fields it fills.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChessGame : MagicTableGame
{
    /// <summary>
    /// Picks which branch runs in Move, StartGame and OpponentMoveUpdate; the AI and Self branches
    /// do nothing in all three.
    /// </summary>
    public enum OpponentType {AI, InternalAI, Human, Self};
    /// <summary>
    /// Starts as Self, so until a game start chooses an opponent, user moves are forwarded nowhere
    /// and the polling coroutine only waits.
    /// </summary>
    private OpponentType currentOpponentType = OpponentType.Self;
    private ChessOpponentAI AIOpponent = new ChessOpponentAI();
    /// <summary>
    /// Built along with the component so that Initialize can register its callbacks once; those
    /// registrations stay in place across games.
    /// </summary>
    private ChessOpponentHuman humanOpponent = new ChessOpponentHuman();
    
    /// <summary>
    /// Time.time at the moment the user's move was handed to the internal AI; together with
    /// AIMoveWaitTime it marks the earliest time the AI's reply is shown.
    /// </summary>
    private float AIMoveStartTime;
    
    [Space(10f)]
    public float AIWaitMinTime = 1f;
    public float AIWaitMaxTime = 2.5f;
    /// <summary>
    /// Drawn anew on each user move in InternalAI mode, between AIWaitMinTime and AIWaitMaxTime.
    /// </summary>
    private float AIMoveWaitTime;
    
    /// <summary>
    /// Created in Initialize and again on each Activate, so a reply held back when the game was
    /// deactivated is not applied to the new game.
    /// </summary>
    private IEnumerator OpponentMoveUpdateCoroutine;
    
    private Main mainApplication;
    private ChessUI chessUI;
    private ChessSimulation chessSimulation;
    private ChessVisualization chessVisualization;
    private ChessboardManager chessboardManager;
    private ChessPieceSetManager chessPieceSetManager;
    
    /// <summary>
    /// Found among this object's children; it stays null when none exists, and then InternalAI mode
    /// has no opponent to call.
    /// </summary>
    private InternalAI internalAI;
    /// <summary>
    /// The opponent that receives difficulty changes and, in InternalAI mode, moves;
    /// SetOpponentType leaves it unchanged when Self is chosen.
    /// </summary>
    private IChessOpponent currentOpponent;
    /// <summary>
    /// Starts at 0 and is kept in the range 0 to 9 by SetDifficulty.
    /// </summary>
    private int difficultySetting;
    
    //----------------------------------------------------------
    // Initialize
    
    public override void Initialize()
    {
        base.Initialize();

        //----------------------
        // Add behavior to game logic
     
        chessSimulation = GetComponent<ChessSimulation>();
        
        // Each component is optional here; a missing one is skipped instead of initialized.
        if (chessSimulation != null)
        {
            chessSimulation.Initialize();
        }
    
        chessVisualization = GetComponent<ChessVisualization>();
        
        if (chessVisualization != null)
        {
            chessVisualization.Initialize();
        }
    
        chessUI = GetComponent<ChessUI>();
        
        if (chessUI != null)
        {
            // User moves made on the board arrive in Move through this event.
            chessUI.OnMove += Move;
            
            chessUI.Initialize();
        }
    
        // Searched across the whole scene rather than on this object.
        chessboardManager = GameObject.FindObjectOfType<ChessboardManager>();
        
        if (chessboardManager != null)
        {
            chessboardManager.Initialize();
        }
        
        chessPieceSetManager = GameObject.FindObjectOfType<ChessPieceSetManager>();
        
        if (chessPieceSetManager != null)
        {
            chessPieceSetManager.Initialize();
        }
        
        // Runs after both managers are looked up, because it returns early unless both were found.
        UseDefaultChessVisualization();
        
        //----------------------
        // AI
        
        internalAI = gameObject.GetComponentInChildren<InternalAI>();
    
        if (internalAI != null)
        {
            internalAI.Initialize();
        }
        
        AIOpponent.Initialize();
        
        humanOpponent.Initialize();
        // Packets read in CheckForMessages are delivered to these handlers, which apply moves and
        // raise this class's events.
        humanOpponent.RegisterMoveCallback(HandleHumanOpponentMove);
        humanOpponent.RegisterOfferDrawCallback(HandleOpponentOfferDraw);
        humanOpponent.RegisterAcceptDrawCallback(HandleOpponentAcceptDraw);
        humanOpponent.RegisterResignCallback(HandleOpponentResign);
        humanOpponent.RegisterAvatarSettingsUpdateCallback(HandleOpponentAvatarSettings);
        humanOpponent.RegisterHeadPoseUpdateCallback(HandleOpponentHeadPoseUpdate);
        
        // Activate starts polling only when this iterator is not null.
        OpponentMoveUpdateCoroutine = OpponentMoveUpdate();

        //----------------------
        // Collect more objects
        
        mainApplication = GameObject.FindObjectOfType<Main>();
    }
    
    //----------------------------------------------------------
    // Reset
    
    public override void Reset()
    {
        base.Reset();
        
        chessUI.Reset();
        chessSimulation.Reset();
        chessVisualization.Reset();
    }
    
    //----------------------------------------------------------
    // Destroy
    
    public override void Destroy()
    {
        // Stops the polling coroutine before base teardown so it does not keep calling into this
        // game afterwards.
        Deactivate();
        
        base.Destroy();
    }

    //----------------------------------------------------------
    // Activate and Deactivate
    
    public override void Activate()
    {
        base.Activate();
        
        chessUI.Activate();
        
        // NewGame resets the UI, simulation and visualization before polling restarts.
        NewGame();
        
        if (OpponentMoveUpdateCoroutine != null)
        {
            OpponentMoveUpdateCoroutine = OpponentMoveUpdate();
            StartCoroutine(OpponentMoveUpdateCoroutine);
        }
    }
    
    public override void Deactivate()
    {
        if (OpponentMoveUpdateCoroutine != null)
        {
            // StopCoroutine must receive the same iterator instance that was passed to
            // StartCoroutine, which is why it is kept in a field.
            StopCoroutine(OpponentMoveUpdateCoroutine);
        }
        
        base.Deactivate();
        
        chessUI.Deactivate();
    }

    //----------------------------------------------------------
    // Suspend and Resume
    
    public override void Suspend()
    {
        base.Suspend();
    }

    public override void Resume()
    {
        base.Resume();
    }

    //----------------------------------------------------------
    // NewGame
    
    public override void NewGame()
    {
        // Components are reset before the base starts its new game.
        Reset();
        
        base.NewGame();
    }
    
    //----------------------------------------------------------
    // Quit
    
    public override void Quit()
    {
        base.Quit();
    }
    
    //----------------------------------------------------------
    // StartSinglePlayerGame
    
    public override void StartSinglePlayerGame()
    {
        base.StartSinglePlayerGame();
        
        if (chessUI != null)
        {
            // In single player the user is always White, so StartGame gives the user the first
            // move.
            chessUI.UserColor = ChessConstants.PieceColor.White;
        }
        
        SetOpponentType(OpponentType.InternalAI);
        
        // internalAI can be null when no child InternalAI exists, and then currentOpponent is null
        // too.
        if (currentOpponent != null)
        {
            // The stored difficulty is pushed here because SetDifficulty only forwards a value to
            // whichever opponent is current when the value changes.
            currentOpponent.SetDifficulty(difficultySetting);
        }
        
        StartGame();
    }
    
    //----------------------------------------------------------
    // StartMultiplayerGame
    
    public override void StartMultiplayerGame(OculusPlatformNet P2P, Oculus.Platform.Models.NetworkingPeer peer, bool host)
    {
        // Without a human opponent nothing is set up, not even the base multiplayer state.
        if (humanOpponent == null)
        {
            return;
        }
        
        base.StartMultiplayerGame(P2P, peer, host);
        
        // Stores the connection before StartGame so that later sends and reads have a peer to use.
        humanOpponent.PeerConnected(P2P, peer);
        
        StartMultiplayerGame(host);
    }
    
    public override void StartMultiplayerGame(bool host)
    {
        base.StartMultiplayerGame(host);
        
        // The host plays White from the default spot and the guest plays Black from the opposite
        // spot, so both peers agree on colours without exchanging them.
        if (host)
        {
            chessUI.UserColor = ChessConstants.PieceColor.White;
            
            mainApplication.MovePlayerToDefaultLocation();
        }
        else
        {
            chessUI.UserColor = ChessConstants.PieceColor.Black;
            
            mainApplication.MovePlayerToDefaultOpponentLocation();
        }
        
        SetOpponentType(OpponentType.Human);
        
        StartGame();
    }
    
    public override void StartGame()
    {
        base.StartGame();
        
        chessUI.GameStarted();
        
        // White moves first, so the UI gives the first turn to whoever holds White.
        if (chessUI.UserColor == ChessConstants.PieceColor.White)
        {
            chessUI.UserMovesNext();
        }
        else
        {
            chessUI.OpponentMovesNext();
        }
        
        switch (currentOpponentType)
        {
            case OpponentType.AI:
                break;
                
            case OpponentType.InternalAI:
                currentOpponent.Reset();
                break;
                
            case OpponentType.Human:
                if (humanOpponent != null)
                {
                    humanOpponent.Reset();
                }
                break;
                
            case OpponentType.Self:
                break;
        }
    }
    
    /// <summary>
    /// Self records the type but keeps whichever opponent was set before; SetDifficulty still
    /// forwards to that opponent, while the move paths ignore it.
    /// </summary>
    public void SetOpponentType(OpponentType opponentType)
    {
        currentOpponentType = opponentType;
        
        switch (opponentType)
        {
            case OpponentType.AI:
                currentOpponent = AIOpponent;
                break;
                
            case OpponentType.InternalAI:
                currentOpponent = internalAI;
                break;
                
            case OpponentType.Human:
                currentOpponent = humanOpponent;
                break;
                
            case OpponentType.Self:
                break;
        }
    }
    
    public override void ExitMultiplayerGame()
    {
        base.ExitMultiplayerGame();
        
        if (humanOpponent == null)
        {
            return;
        }
        
        // The opponent type stays Human, so polling keeps calling CheckForMessages after the new
        // game starts.
        humanOpponent.Reset();
        
        NewGame();
    }
    
    //----------------------------------------------------------
    // Move Methods

    public void HandleAIMove(string move)
    {
    }
    
    public void HandleHumanOpponentMove(string move)
    {
        // Moves from the peer enter the board through the UI, the same way internal AI replies do.
        chessUI.Move(move);
    }

    /// <summary>
    /// Called through the chessUI.OnMove event for each user move.
    /// </summary>
    public void Move(string move)
    {    
        switch (currentOpponentType)
        {
            case OpponentType.AI:
                break;
                
            case OpponentType.InternalAI:
                // The delay is measured from the user's move, not from the AI's answer. With a
                // move at 10.0 s and a draw of 1.8 s, a reply found at 10.4 s is shown at 11.8 s,
                // while a reply found at 12.3 s is shown at the next poll.
                AIMoveStartTime = Time.time;
            
                AIMoveWaitTime = UnityEngine.Random.Range(AIWaitMinTime, AIWaitMaxTime);
                
                currentOpponent.Move(move);
                break;
                
            case OpponentType.Human:
                if (humanOpponent != null)
                {
                    humanOpponent.Move(move);
                }
                break;
                
            case OpponentType.Self:
                break;
        }
    }

    /// <summary>
    /// Loops forever, and only StopCoroutine in Deactivate ends it. Each pass waits 0.1 seconds
    /// before checking the current opponent.
    /// </summary>
    private IEnumerator OpponentMoveUpdate()
    {
        string move;
        float remainingWaitTime;
        
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            
            switch (currentOpponentType)
            {
                case OpponentType.AI:
                    break;
                    
                case OpponentType.InternalAI:
                    if (currentOpponent.GetMove(out move))
                    {
                        // Mathf.Max keeps the wait at zero once the drawn delay has already
                        // passed.
                        remainingWaitTime = Mathf.Max(0, AIMoveStartTime + AIMoveWaitTime - Time.time);
                        
                        // No polling happens during this wait, and the next check comes 0.1
                        // seconds after the move is applied.
                        yield return new WaitForSeconds(remainingWaitTime);
                        
                        chessUI.Move(move);
                    }
                    break;
                    
                case OpponentType.Human:
                    // Reads every queued packet on each pass; the human opponent's handlers do the
                    // rest.
                    humanOpponent.CheckForMessages();
                    break;
                    
                case OpponentType.Self:
                    break;
            }
        }
    }

    /// <summary>
    /// Unity calls this each frame. D-pad left and right step the move history only against the
    /// internal AI, and GetDown is true only on the frame the button goes down, so holding it steps
    /// once.
    /// </summary>
    private void Update()
    {
        if (currentOpponentType == OpponentType.InternalAI)
        {
            if (OVRInput.GetDown(OVRInput.Button.DpadLeft))
            {
                TakeBackMove();
            }
            
            if (OVRInput.GetDown(OVRInput.Button.DpadRight))
            {
                ReplayMove();
            }
        }
    }
    
    public void TakeBackMove()
    {
        chessUI.TakeBackMove();
    }
    
    public void ReplayMove()
    {
        chessUI.ReplayMove();
    }

    //----------------------------------------------------------
    // OfferDraw, AcceptDraw, Resign
    
    private event Action OnOpponentOfferDraw;
    private event Action OnOpponentAcceptDraw;
    private event Action OnOpponentResign;

    public void RegisterOpponentOfferDrawCallback(Action callback)
    {
        // Registering the same callback twice makes it run twice; removing one that was never
        // added does nothing.
        OnOpponentOfferDraw += callback;
    }
    
    public void RemoveOpponentOfferDrawCallback(Action callback)
    {
        OnOpponentOfferDraw -= callback;
    }
    
    public void RegisterOpponentAcceptDrawCallback(Action callback)
    {
        OnOpponentAcceptDraw += callback;
    }
    
    public void RemoveOpponentAcceptDrawCallback(Action callback)
    {
        OnOpponentAcceptDraw -= callback;
    }
    
    public void RegisterOpponentResignCallback(Action callback)
    {
        OnOpponentResign += callback;
    }
    
    public void RemoveOpponentResignCallback(Action callback)
    {
        OnOpponentResign -= callback;
    }
    
    /// <summary>
    /// Sends to the network peer whatever the opponent type is; with no connection, SendPacket
    /// drops the packet.
    /// </summary>
    public void OfferDraw()
    {
        humanOpponent.OfferDraw();
    }
    
    public void AcceptDraw()
    {
        humanOpponent.AcceptDraw();
    }
    
    public void Resign()
    {
        // The resignation is sent before DisconnectFromOpponent closes the connection.
        humanOpponent.Resign();
        
        DisconnectFromOpponent(humanOpponent.GetPeer());
    }
    
    public void HandleOpponentOfferDraw()
    {
        // Raising an event with no subscribers would throw a NullReferenceException, so each
        // handler checks for null first.
        if (OnOpponentOfferDraw != null)
        {
            OnOpponentOfferDraw();
        }
    }

    public void HandleOpponentAcceptDraw()
    {
        if (OnOpponentAcceptDraw != null)
        {
            OnOpponentAcceptDraw();
        }
    }
    
    public void HandleOpponentResign()
    {
        if (OnOpponentResign != null)
        {
            OnOpponentResign();
        }
    }
    
    //----------------------------------------------------------
    // Avatar Settings
    
    private event Action<int, Vector3, Quaternion> OnOpponentAvatarSettings;
    
    public void RegisterOpponentAvatarSettingsCallback(Action<int, Vector3, Quaternion> callback)
    {
        OnOpponentAvatarSettings += callback;
    }
    
    public void RemoveOpponentAvatarSettingsCallback(Action<int, Vector3, Quaternion> callback)
    {
        OnOpponentAvatarSettings -= callback;
    }
    
    //----------------------------------------------------------
    // Head Pose
    
    private event Action<Vector3, Quaternion> OnOpponentHeadPoseUpdate;

    public void RegisterOpponentHeadPoseUpdateCallback(Action<Vector3, Quaternion> callback)
    {
        OnOpponentHeadPoseUpdate += callback;
    }
    
    public void RemoveOpponentHeadPoseUpdateCallback(Action<Vector3, Quaternion> callback)
    {
        OnOpponentHeadPoseUpdate -= callback;
    }
    
    /// <summary>
    /// Packs position x, y, z into slots 0 to 2 and rotation x, y, z, w into slots 3 to 6, the
    /// order that HandleOpponentAvatarSettings reads back on the other side.
    /// </summary>
    public void SendUserAvatarSettings(int avatarID, Vector3 headPosition, Quaternion headRotation)
    {
        float[] headPoseValues = new float[7];
        
        headPoseValues[0] = headPosition.x;
        headPoseValues[1] = headPosition.y;
        headPoseValues[2] = headPosition.z;
        
        headPoseValues[3] = headRotation.x;
        headPoseValues[4] = headRotation.y;
        headPoseValues[5] = headRotation.z;
        headPoseValues[6] = headRotation.w;
        
        humanOpponent.SendUserAvatarSettings(avatarID, headPoseValues);
    }
    
    /// <summary>
    /// Uses the same seven-slot layout as SendUserAvatarSettings, without the avatar ID.
    /// </summary>
    public void SendUserHeadPose(Vector3 headPosition, Quaternion headRotation)
    {
        float[] headPoseValues = new float[7];
        
        headPoseValues[0] = headPosition.x;
        headPoseValues[1] = headPosition.y;
        headPoseValues[2] = headPosition.z;
        
        headPoseValues[3] = headRotation.x;
        headPoseValues[4] = headRotation.y;
        headPoseValues[5] = headRotation.z;
        headPoseValues[6] = headRotation.w;
        
        humanOpponent.SendUserHeadPose(headPoseValues);
    }
    
    public void HandleOpponentAvatarSettings(int avatarID, float[] headPoseValues)
    {
        Vector3 headPosition = new Vector3();
        Quaternion headRotation = new Quaternion();
        
        // Expects at least seven values in the sending order; the rotation is used as received,
        // without normalizing.
        headPosition.x = headPoseValues[0];
        headPosition.y = headPoseValues[1];
        headPosition.z = headPoseValues[2];
        
        headRotation.x = headPoseValues[3];
        headRotation.y = headPoseValues[4];
        headRotation.z = headPoseValues[5];
        headRotation.w = headPoseValues[6];
        
        if (OnOpponentAvatarSettings != null)
        {
            OnOpponentAvatarSettings(avatarID, headPosition, headRotation);
        }
    }

    public void HandleOpponentHeadPoseUpdate(float[] headPoseValues)
    {
        Vector3 headPosition = new Vector3();
        Quaternion headRotation = new Quaternion();
        
        headPosition.x = headPoseValues[0];
        headPosition.y = headPoseValues[1];
        headPosition.z = headPoseValues[2];
        
        headRotation.x = headPoseValues[3];
        headRotation.y = headPoseValues[4];
        headRotation.z = headPoseValues[5];
        headRotation.w = headPoseValues[6];
        
        if (OnOpponentHeadPoseUpdate != null)
        {
            OnOpponentHeadPoseUpdate(headPosition, headRotation);
        }
    }
    
    //----------------------------------------------------------
    // Set Methods
    
    //----------------------------------------------------------
    // Chessboard
    
    public void UseDefaultChessVisualization()
    {
        // Needs both managers; if either is missing, the current visualization is kept.
        if(chessboardManager == null || chessPieceSetManager == null)
        {
            return;
        }
        
        // Takes the next board and the next piece set; every board-switching method passes the
        // same Vector3(4, 0.5, 4) to AttachChessSet.
        chessVisualization.AttachChessSet(chessboardManager.GetNextChessboardPrefab() , chessPieceSetManager.GetNextChessPieceSetPrefab(), new Vector3(4f, 0.5f, 4f));
        // The UI is given the visualization again after each new set is attached.
        chessUI.AttachVisualization(chessVisualization);
    }
    
    /// <summary>
    /// Advances the board and keeps the current piece set, then returns the board index, or 0 when
    /// there is no board manager.
    /// </summary>
    public int UseNextChessboard()
    {
        if(chessboardManager == null)
        {
            return 0;
        }

        chessVisualization.AttachChessSet(chessboardManager.GetNextChessboardPrefab() , chessPieceSetManager.GetCurrentChessPieceSetPrefab(), new Vector3(4f, 0.5f, 4f));
        chessUI.AttachVisualization(chessVisualization);
        
        return chessboardManager.GetChessboardIndex();
    }
    
    /// <summary>
    /// Works like UseNextChessboard but picks the board by index and returns nothing.
    /// </summary>
    public void UseChessboard(int index)
    {
        if(chessboardManager == null)
        {
            return;
        }

        chessVisualization.AttachChessSet(chessboardManager.GetChessboardPrefab(index) , chessPieceSetManager.GetCurrentChessPieceSetPrefab(), new Vector3(4f, 0.5f, 4f));
        chessUI.AttachVisualization(chessVisualization);
    }
    
    //----------------------------------------------------------
    // ChessPieceSet
    
    public void UseNextChessSet()
    {
        // Keeps the current board and advances only the piece set.
        if(chessPieceSetManager == null)
        {
            return;
        }

        chessVisualization.AttachChessSet(chessboardManager.GetCurrentChessboardPrefab() , chessPieceSetManager.GetNextChessPieceSetPrefab(), new Vector3(4f, 0.5f, 4f));
        chessUI.AttachVisualization(chessVisualization);
    }
    
    //----------------------------------------------------------
    // ChessMaterial
    
    public void UseNextChessMaterial()
    {
    }
    
    //----------------------------------------------------------
    // Difficulty
    
    public void SetDifficulty(float difficulty)
    {
        // The cast truncates toward zero before clamping: 3.7 gives 3, 12.5 gives 9, and -2.4
        // gives -2, which is clamped to 0.
        int newDifficulty = Mathf.Clamp((int) difficulty, 0, 9);
        
        // An unchanged value is not sent again; StartSinglePlayerGame pushes the stored value
        // itself.
        if (newDifficulty == difficultySetting)
        {
            return;
        }
        
        difficultySetting = newDifficulty;
        
        if (currentOpponent != null)
        {
            currentOpponent.SetDifficulty(difficultySetting);
        }
    }
}
