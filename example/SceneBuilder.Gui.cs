// The example scene's menus: the GUI coordinator and the ChessGUI module with every window, as
// placeholders (canvases, texts, images, gaze buttons) wired the way the scene wires them: each
// button's onClick calls the handler its name says.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    // Unity's "UI" layer, which the gaze controls are on.
    internal const int UILayer = 5;

    // The menu rig stands over the table and turns to face the player; the module sits beyond
    // the board (+Z, away from the player), so the windows never stand between player and board.
    static readonly Vector3 GuiRigOffset = new Vector3(0f, 1.0f, 0f);

    /// <summary>
    /// Local scale given to every gaze control before its unit box collider is added, so a button
    /// is 0.2 wide, 0.06 tall and 0.02 deep in its window; Buttons sets columns 0.22 apart and rows
    /// 0.08 apart, which leaves a 0.02 gap each way.
    /// </summary>
    static readonly Vector3 ButtonSize = new Vector3(0.2f, 0.06f, 0.02f);

    /// <summary>
    /// Builds every menu under one rig and places the rig last. It needs the prefabs holder that
    /// Build makes first. Build looks up the ChessGUI made here only after this returns.
    /// </summary>
    static void BuildGui()
    {
        Node("GUICoordinator").AddComponent<GUICoordinator>();

        // The module's parent is the rig that GUIModule turns toward the player.
        Transform rig = Node("ChessGUIRig").transform;
        // The module sits 0.5 along the rig's local +Z, so with the rig at (4, 1, 4) it starts at
        // (4, 1, 4.5) until the rig is turned.
        ChessGUI gui = Node("ChessGUI", rig, new Vector3(0f, 0f, 0.5f)).AddComponent<ChessGUI>();
        Transform g = gui.transform;

        // Dialogs and modals, above the board and a little nearer the player than the blades.
        gui.checkDialog = Dialog<GUIWindow>(g, "CheckDialog", "Check!");
        // Every dialog gets the same local spot from Dialog and is built with visibleOnStart
        // false, so several can overlap without all showing at once.
        gui.winDialog = Dialog<GUIWindow>(g, "WinDialog", "You win!");
        gui.lossDialog = Dialog<GUIWindow>(g, "LossDialog", "You lose.");
        gui.drawDialog = Dialog<GUIWindow>(g, "DrawDialog", "Draw.");
        gui.matchmakingWaitDialog = Dialog<GUIWindow>(g, "MatchmakingWaitDialog", "Waiting for an opponent...");

        ModalWindowPawnPromotion promotion = Dialog<ModalWindowPawnPromotion>(g, "PawnPromotionModal", "Promote pawn to:");
        // Two columns from local y 0: Queen at (-0.11, 0), Rook at (0.11, 0), Knight at (-0.11,
        // -0.08) and Bishop at (0.11, -0.08); b follows the list order, which the four assignments
        // below rely on.
        GameObject[] b = Buttons(promotion.transform, 0f,
            ("QueenButton", promotion.OnQueenButtonPressed), ("RookButton", promotion.OnRookButtonPressed),
            ("KnightButton", promotion.OnKnightButtonPressed), ("BishopButton", promotion.OnBishopButtonPressed));
        promotion.queenButtonObject = b[0];
        promotion.rookButtonObject = b[1];
        promotion.knightObject = b[2];
        promotion.bishopObject = b[3];
        gui.pawnPromotionModal = promotion;

        ModalWindowAvatarSelection avatars = Dialog<ModalWindowAvatarSelection>(g, "AvatarSelectionModal", "Choose your avatar");
        avatars.maskPositionOffset = new Vector3(0f, 0.15f, 0f);
        // The returned objects are not kept; these buttons act only through the onClick handlers
        // wired here.
        Buttons(avatars.transform, -0.1f,
            ("PreviousButton", avatars.OnPreviousButtonPressed), ("NextButton", avatars.OnNextButtonPressed),
            ("CancelButton", avatars.OnCancelButtonPressed), ("ConfirmButton", avatars.OnConfirmButtonPressed));

        // Blade menu: tab buttons over the chess, main, social and move-history blades. The blades
        // start visible, since a window hidden in GUIWindow.Initialize finds no children after it;
        // the tabs hide all but the start tab when the module activates.
        BladeMenuTabs tabs = Window<BladeMenuTabs>(g, "BladeMenuTabs", new Vector3(-0.7f, 0.1f, 0f), true);
        // All four blades sit at the tab window's origin and overlap, so visibility alone decides
        // which one is seen.
        BladeMenuMTChess chess = Window<BladeMenuMTChess>(tabs.transform, "BladeMenuMTChess", Vector3.zero, true);
        BladeMenuMain main = Window<BladeMenuMain>(tabs.transform, "BladeMenuMain", Vector3.zero, true);
        BladeMenuSocial social = Window<BladeMenuSocial>(tabs.transform, "BladeMenuSocial", Vector3.zero, true);
        BladeMenuMoveHistory history = Window<BladeMenuMoveHistory>(tabs.transform, "BladeMenuMoveHistory", Vector3.zero, true);
        // This order must match the tab buttons and the tips below: index 2 is the social blade,
        // the one showSocial selects.
        tabs.bladeMenus = new GUIWindow[] { chess, main, social, history };
        // The tab buttons get no listener here, since MakeButton skips a null onClick; they are
        // handed to BladeMenuTabs through tabButtons.
        tabs.tabButtons = Buttons(tabs.transform, 0.35f,
            ("ChessTabButton", null), ("MainTabButton", null), ("SocialTabButton", null), ("MoveHistoryTabButton", null));
        // One delegate shared by the chess blade's invite button and the baseboard's voice button,
        // so both open the social tab.
        UnityAction showSocial = () => tabs.SelectTab(2);
        string[] tips = { "Chess", "Settings", "Friends", "Moves" };
        // Relies on tabButtons having at least as many entries as tips; both hold four here.
        for (int i = 0; i < tips.Length; i++)
        {
            // The tab's name shows above it while it is looked at.
            tabs.tabButtons[i].GetComponent<VRGazeTargetUI>().toolTip = At(MakeText(tabs.tabButtons[i].transform, "ToolTip", tips[i]), 0f, 1.2f).gameObject;
        }

        // Chess blade.
        b = Buttons(chess.transform, 0.2f,
            ("StartSingleplayerButton", chess.OnStartSingleplayerButtonPressed), ("InviteMultiplayerButton", showSocial),
            ("RandomMatchMakerButton", chess.OnRandomMatchMakerButtonPressed), ("StopGameButton", chess.OnStopGameButtonPressed),
            ("ResignButton", chess.OnResignButtonPressed), ("ChessSetButton", chess.OnChessSetButtonPressed),
            ("ChessBoardButton", chess.OnChessBoardButtonPressed), ("ChessMaterialButton", chess.OnChessMaterialButtonPressed),
            ("OfferDrawButton", chess.OnOfferDrawButtonPressed), ("AcceptDrawButton", chess.OnAcceptDrawButtonPressed),
            ("DeclineDrawButton", chess.OnDeclineDrawButtonPressed), ("NewGameButton", chess.OnNewGameButtonPressed));
        // Only the first eight buttons are kept in fields, by index into b; the draw and new-game
        // buttons act only through their onClick.
        chess.startSingleplayerButtonObject = b[0];
        chess.inviteMultiplayerButtonObject = b[1];
        chess.randomMultiplayerButtonObject = b[2];
        chess.resignButtonObject = b[3];
        chess.exitMatchButtonObject = b[4];
        chess.chessPieceSetButtonObject = b[5];
        chess.chessBoardButtonObject = b[6];
        chess.chessMaterialButtonObject = b[7];
        // Whole-number values from 0 to 9 give ten difficulty steps.
        Slider difficulty = MakeSlider(chess.transform, "DifficultySlider", 0f, 9f);
        difficulty.transform.localPosition = new Vector3(0f, -0.32f, 0f);
        // The slider has two listeners: the blade's handler, and the label's SetValue added after
        // it.
        difficulty.onValueChanged.AddListener(chess.OnChessDifficultyChanged);
        Text difficultyLabel = MakeText(chess.transform, "DifficultyLabel", "Difficulty ");
        difficultyLabel.transform.localPosition = new Vector3(0f, -0.26f, 0f);
        // The label follows the slider through this component, which also keeps a reference to the
        // slider.
        SliderValueUIText difficultyValue = difficultyLabel.gameObject.AddComponent<SliderValueUIText>();
        difficultyValue.slider = difficulty;
        difficultyValue.makeOneBased = true;
        difficulty.onValueChanged.AddListener(difficultyValue.SetValue);
        chess.difficultyButtonObject = difficulty.gameObject;

        // A module-level dialog, not a child of the chess blade; its single dismiss button lands
        // in the left column at (-0.11, -0.1).
        GUIWindow randomPopup = Dialog<GUIWindow>(g, "RandomMatchMakerPopup", "Looking for a random opponent...");
        Buttons(randomPopup.transform, -0.1f, ("RandomMatchMakerDismissButton", chess.OnRandomMatchMakerDismissed));
        chess.randomMatchMakerPopup = randomPopup;

        // The banner shown when a game against the AI begins.
        BeginAIChessGameText begin = Node("BeginAIChessGameText", g, new Vector3(0f, 0.6f, 0f)).AddComponent<BeginAIChessGameText>();
        begin.particleEffect = Node("Particles", begin.transform);
        begin.beginGameText = MakeText(begin.transform, "Text", "Let the game begin!").gameObject;
        // Both parts start inactive, so they appear only once ShowBeginAIGameText is called.
        begin.particleEffect.SetActive(false);
        begin.beginGameText.SetActive(false);
        // This is a second listener on the start button. Buttons already added
        // OnStartSingleplayerButtonPressed, and this one runs after it on each click.
        chess.startSingleplayerButtonObject.GetComponent<Button>().onClick.AddListener(begin.ShowBeginAIGameText);

        // Main blade.
        b = Buttons(main.transform, 0.2f,
            ("AvatarButton", main.OnAvatarButtonPressed), ("RoomToggleButton", main.OnRoomTogglePressed),
            ("ArtToggleButton", main.OnArtTogglePressed), ("MusicPlayButton", main.OnMusicPlayButtonPressed),
            ("MusicPauseButton", main.OnMusicPauseButtonPressed), ("ViewHeightButton", main.OnViewHeightButtonPressed),
            ("SeatButton", main.OnSeatButtonPressed), ("ReturnHomeButton", main.OnReturnHomeButtonPressed));
        main.avatarButtonObject = b[0];
        main.environmentButtonObject = b[1];
        main.picutreButtonObject = b[2];
        main.musicPlayButtonObject = b[3];
        main.musicPauseButtonObject = b[4];
        main.seatHeightButtonObject = b[5];
        main.seatSelectionButtonObject = b[6];
        // This is the avatar modal built above, so the modals must be built before this blade.
        main.avatarWindow = avatars;

        // Social blade: four friend slots with a connect button each, paging, voice rows and popups.
        GameObject[] slots = new GameObject[4];
        // The slots step down 0.08 at a time, from y 0.2 to -0.04, in the left column.
        for (int i = 0; i < 4; i++)
        {
            slots[i] = MakeText(social.transform, "FriendSlot" + (i + 1)).gameObject;
            slots[i].transform.localPosition = new Vector3(-0.11f, 0.2f - i * 0.08f, 0f);
            // A text node keeps unit scale, so the connect button's x of 0.22 in slot space puts
            // it at 0.11 in the blade, the right column; it gets no listener.
            MakeButton(slots[i].transform, "ConnectButton", null).transform.localPosition = new Vector3(0.22f, 0f, 0f);
        }
        social.slot1Object = slots[0];
        social.slot2Object = slots[1];
        social.slot3Object = slots[2];
        social.slot4Object = slots[3];
        // Six buttons in three rows at y -0.12, -0.2 and -0.28. They sit below the page text at
        // -0.06 and above the voice rows at -0.36 and -0.42.
        b = Buttons(social.transform, -0.12f,
            ("PreviousButton", social.OnPreviousButtonPressed), ("NextButton", social.OnNextButtonPressed),
            ("MuteSelfButton", social.OnMuteSelfButtonPressed), ("UnmuteSelfButton", social.OnUnmuteSelfButtonPressed),
            ("MuteOpponentButton", social.OnMuteOpponentButtonPressed), ("UnmuteOpponentButton", social.OnUnmuteOpponentButtonPressed));
        social.previousButtonObject = b[0];
        social.nextButtonObject = b[1];
        social.muteSelfButtonObject = b[2];
        social.unmuteSelfButtonObject = b[3];
        social.muteOpponentButtonObject = b[4];
        social.unmuteOpponentButtonObject = b[5];
        social.pageOfText = At(MakeText(social.transform, "PageOfText"), 0f, -0.06f);
        social.localVoiceSlotObject = At(MakeText(social.transform, "LocalVoiceSlot"), -0.11f, -0.36f).gameObject;
        social.opponentVoiceSlotObject = At(MakeText(social.transform, "OpponentVoiceSlot"), 0.11f, -0.36f).gameObject;
        social.playerVOIPStatus = At(Node("PlayerVOIPStatus", social.transform).AddComponent<Image>(), -0.11f, -0.42f);
        social.opponentVOIPStatus = At(Node("OpponentVOIPStatus", social.transform).AddComponent<Image>(), 0.11f, -0.42f);
        // These popups are module-level dialogs at the shared dialog spot, only stored on the
        // social blade.
        social.requestPopup = Dialog<GUIWindow>(g, "RequestPopup", "Waiting for your friend to answer...");
        social.timeOutPopup = Dialog<GUIWindow>(g, "TimeOutPopup", "Your friend did not answer.");
        social.disconnectPopup = Dialog<GUIWindow>(g, "DisconnectPopup", "Disconnected.");
        social.VOIPPopup = Dialog<GUIWindow>(g, "VOIPPopup", "Voice chat is on.");
        social.invitedPopup = Dialog<GUIWindow>(g, "InvitedPopup", "A friend invites you to a game.");
        // Decline lands in the left column and accept in the right, both at y -0.1 in the invite
        // popup.
        Buttons(social.invitedPopup.transform, -0.1f,
            ("DeclineInviteButton", social.OnDeclineInviteButtonPressed), ("AcceptInviteButton", social.OnAcceptInviteButtonPressed));

        // Move-history blade: names and clocks, the scrolling list of moves, and its buttons.
        history.player1Name = At(MakeText(history.transform, "Player1Name"), -0.11f, 0.26f);
        history.player2Name = At(MakeText(history.transform, "Player2Name"), 0.11f, 0.26f);
        history.player1Time = At(MakeText(history.transform, "Player1Time"), -0.11f, 0.2f);
        history.player2Time = At(MakeText(history.transform, "Player2Time"), 0.11f, 0.2f);
        ScrollRect scroll = At(Node("HistoryScroll", history.transform).AddComponent<ScrollRect>(), 0f, 0f);
        // Move entries go under this panel, a child of the scroll rect at the blade's origin.
        history.historyPanel = Node("HistoryPanel", scroll.transform).transform;
        // The entry template is parented to prefabs, which Build deactivates, so the template
        // itself stays inactive; it carries an Image and a MoveText child.
        GameObject entry = Node("MoveEntry", prefabs);
        entry.AddComponent<Image>();
        MakeText(entry.transform, "MoveText");
        history.moveUIPrefab = entry;
        // Four buttons in two rows at y -0.2 and -0.28; the hint button gets no listener.
        b = Buttons(history.transform, -0.2f,
            ("UndoMoveButton", history.UndoMove), ("RedoMoveButton", history.RedoMove),
            ("HintButton", null), ("SwitchSideButton", history.OnSwitchSideButtonPressed));
        history.undoButtonObject = b[0];
        history.redoButtonObject = b[1];
        history.hintButtonObject = b[2];
        history.switchSideButtonObject = b[3];

        // Baseboard under the blades: the menu button hides and restores the windows.
        BladeMenuBaseboard baseboard = Window<BladeMenuBaseboard>(g, "BladeMenuBaseboard", new Vector3(-0.7f, -0.45f, 0f), true);
        b = Buttons(baseboard.transform, 0f, ("MenuButton", baseboard.OnMenuButtonPressed), ("VoiceButton", showSocial));
        baseboard.menuButtonObject = b[0];
        baseboard.voiceButtonObject = b[1];

        // Placed last: (4, 0, 4) + (0, 1, 0) = (4, 1, 4), right over the table centre.
        rig.position = TableCentre + GuiRigOffset;
    }

    // A window on its own canvas, hidden once the module initializes unless visible is set.
    static T Window<T>(Transform parent, string name, Vector3 position, bool visible = false) where T : GUIWindow
    {
        // The Canvas is added before the window component, and the rotation is reset so the window
        // faces the same way as its parent.
        GameObject go = Node(name, parent);
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.identity;
        go.AddComponent<Canvas>();
        T window = go.AddComponent<T>();
        window.visibleOnStart = visible;
        return window;
    }

    /// <summary>
    /// A hidden window at the shared dialog spot (0, 0.45, -0.05), 0.05 nearer -Z than the blades,
    /// with its text 0.1 above its origin.
    /// </summary>
    static T Dialog<T>(Transform parent, string name, string text) where T : GUIWindow
    {
        T window = Window<T>(parent, name, new Vector3(0f, 0.45f, -0.05f));
        At(MakeText(window.transform, "Text", text), 0f, 0.1f);
        return window;
    }

    // Buttons in two columns from the top downward.
    static GameObject[] Buttons(Transform parent, float top, params (string name, UnityAction onClick)[] list)
    {
        // Entry i goes to column i % 2 and row i / 2 (integer division): with top 0.2, entry i = 3
        // lands at (0.11, 0.12).
        GameObject[] made = new GameObject[list.Length];
        for (int i = 0; i < list.Length; i++)
        {
            made[i] = At(MakeButton(parent, list[i].name, list[i].onClick), i % 2 == 0 ? -0.11f : 0.11f, top - (i / 2) * 0.08f).gameObject;
        }
        return made;
    }

    /// <summary>
    /// Sets the local x and y, resets z to 0 and returns the same component, so calls can be
    /// chained.
    /// </summary>
    static T At<T>(T component, float x, float y) where T : Component
    {
        component.transform.localPosition = new Vector3(x, y, 0f);
        return component;
    }

    // A gaze control: the object's scale is its size, so the unit box collider fits it.
    static GameObject GazeControl(Transform parent, string name)
    {
        // Layer, scale and collider are set before the Button or Slider is added, so every gaze
        // control is hit on the UI layer by a collider the size of its scale.
        GameObject go = Node(name, parent);
        go.layer = UILayer;
        go.transform.localScale = ButtonSize;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// With a null onClick no listener is added, which leaves the button for its owner to wire.
    /// </summary>
    internal static Button MakeButton(Transform parent, string name, UnityAction onClick)
    {
        GameObject go = GazeControl(parent, name);
        Button button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        // Buttons pop out 0.01 when gazed at; sliders keep the component's own amount.
        go.AddComponent<VRGazeTargetUI>().gazePopOutAmount = 0.01f;
        return button;
    }

    internal static Slider MakeSlider(Transform parent, string name, float min, float max)
    {
        GameObject go = GazeControl(parent, name);
        // Overrides ButtonSize: 0.42 wide spans both button columns, since their outer edges are
        // at ±(0.11 + 0.1) = ±0.21.
        go.transform.localScale = new Vector3(0.42f, 0.04f, 0.02f);
        Slider slider = go.AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        go.AddComponent<VRGazeTargetUI>();
        return slider;
    }

    internal static Text MakeText(Transform parent, string name, string text = "")
    {
        // A plain text node at unit scale; the text is empty unless one is given.
        Text label = Node(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
