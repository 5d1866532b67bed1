/*
 * Drives the chess example's scene end to end. Each test starts the scene, presses blade buttons,
 * aims gaze and the OVR controller at board squares, lets frames run, and then checks what the
 * user would see against the rules simulation. The board is read two ways: from piece objects
 * standing on square centres (Seen), and from the simulation's signed square list. AssertBoard
 * requires both to equal one expanded FEN placement. The helpers advance scene time as they act,
 * so each test depends on its order of calls: start, move, then inspect dialogs, history or menus.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The chess game's jobs as the user meets them in the example's scene: blade buttons, gaze and
    // controller on the board, the AI's replies, dialogs, move history, take-back and settings.
    // Boards are compared as FEN placements (rank 8 first), both as seen and as simulated.
    public class ChessGameTests
    {
        /// <summary>
        /// Each property looks its object up again on every read, so a test that restarts the scene
        /// reaches the new instances. A local copy, such as blade in the stop test, keeps the one
        /// it was taken from.
        /// </summary>
        static ChessVisualization Vis => Scene.Find<ChessVisualization>();
        static ChessGame Game => Scene.Find<ChessGame>();
        static BladeMenuMTChess ChessBlade => Scene.Find<BladeMenuMTChess>();
        static ChessGUI Gui => Scene.Find<ChessGUI>();
        static cgBoard SimBoard => Scene.Find<ChessSimulation>().SimulationBoard;
        /// <summary>
        /// The chessboard's collider being enabled is the tests' sign that the user may pick a
        /// piece; it is off before a game starts, after the user's move, and once a game has ended.
        /// </summary>
        static bool BoardSelectable => Vis.Chessboard.GetComponent<Collider>().enabled;
        static bool Enabled(GameObject control) => control.GetComponent<Selectable>().interactable;
        static bool Shown(GUIWindow window) => window.gameObject.activeInHierarchy;

        const string Initial = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR";

        /// <summary>
        /// Tests that check saved settings pass the folder made by Scene.NewDataFolder, so a later
        /// start reads the same preferences.
        /// </summary>
        static void StartGame(string dataFolder = null)
        {
            Scene.Start(dataFolder);
            Scene.Press(ChessBlade.startSingleplayerButtonObject);
        }

        // Black's replies then come in through ChessUI.Move, the game's path for an opponent's moves.
        static void StartGameAgainstSelf()
        {
            // The opponent type is switched only after the start button has begun the game.
            StartGame();
            Game.SetOpponentType(ChessGame.OpponentType.Self);
        }

        /// <summary>
        /// Turns an algebraic square such as "e4" into the chessboard's index for it, then into
        /// that square's world position, which is the gaze target.
        /// </summary>
        static Vector3 Centre(string square) => Vis.Chessboard.SquareToPosition(ChessConstants.Chess.SquareIndexDictionary[square]);
        static void Look(string square, float seconds) => Scene.Gaze(Centre(square), seconds);
        /// <summary>
        /// A point one unit above the camera is off the board, so this ends any dwell; in the gaze
        /// test it drops a lifted pawn back.
        /// </summary>
        static void LookAway() => Scene.Gaze(Camera.main.transform.position + Vector3.up, 0.1f);

        static void Press(OVRInput.Button button)
        {
            // The press alone is not enough; the following 0.1 s of frames is what lets the game
            // read it.
            OVRInput.Press(button);
            Scene.Run(0.1f);
        }

        static void Click(string square)
        {
            // A tenth of a second of gaze only aims at the square; the controller button is what
            // selects or places.
            Look(square, 0.1f);
            Press(OVRInput.Button.One);
        }

        // White's moves by gaze and controller button, black's through ChessUI.Move.
        static void Play(string moves)
        {
            // Moves are four-character from-to pairs separated by single spaces. The simulation's
            // turn flag, not the position in the string, decides the side. For example, "e2e4
            // e7e5" clicks e2 then e4, then sends e7e5 to ChessUI.Move, whose false result fails
            // the test with the move as the message.
            foreach (string move in moves.Split(' '))
            {
                if (SimBoard.whiteTurnToMove)
                {
                    Click(move.Substring(0, 2));
                    Click(move.Substring(2, 2));
                }
                else Assert.True(Scene.Find<ChessUI>().Move(move), move);
            }
            // Leaving the gaze on the last square would keep dwelling on it during later checks.
            LookAway();
        }

        // The user's moves by gaze and controller button, each followed by the AI's reply.
        static void PlayAgainstAI(params string[] moves)
        {
            foreach (string move in moves)
            {
                Click(move.Substring(0, 2));
                Click(move.Substring(2, 2));
                // White's turn coming back means the AI has replied. RunUntil fails the test if
                // that takes longer than 3 s.
                RunUntil(() => SimBoard.whiteTurnToMove, 3f);
            }
            LookAway();
        }

        static void RunUntil(System.Func<bool> done, float limit)
        {
            // Steps the player 0.02 s at a time until the condition holds or the scene clock
            // passes the limit. The final assert turns a timeout into a failure rather than a
            // silent return.
            for (float end = Time.time + limit; !done() && Time.time < end;) Player.Frame(0.02f);
            Assert.True(done());
        }

        /// <summary>
        /// Replaces each digit with that many dots, so every rank is eight characters and a
        /// placement becomes 71 characters with its slashes; "4P3" becomes "....P...".
        /// </summary>
        static string Expand(string fen) => Enumerable.Range(1, 8).Aggregate(fen, (f, n) => f.Replace(n.ToString(), new string('.', n)));
        /// <summary>
        /// Piece types 1 to 6 map to p, r, n, b, q, k in that order; white takes the upper case, so
        /// type 2 for white is 'R'.
        /// </summary>
        static char Letter(int type, bool white) => white ? char.ToUpper("prnbqk"[type - 1]) : "prnbqk"[type - 1];

        // The pieces standing on the squares' centres in the scene.
        static string Seen()
        {
            // Starts from 71 characters of empty squares and slashes. The scene's square 0 lies on
            // rank 1, so (7 - sq / 8) * 9 + sq % 8 flips ranks and skips slashes: square 12 lands
            // at 6 * 9 + 4 = 58, the 'P' on e2 in the initial placement. A piece lifted by dwell
            // is more than 0.001 off its centre, so its square reads empty.
            char[] board = Expand("8/8/8/8/8/8/8/8").ToCharArray();
            foreach (ChessPiece piece in Object.FindObjectsOfType<ChessPiece>())
            {
                for (int sq = 0; sq < 64; sq++)
                {
                    if (Vector3.Distance(piece.transform.position, Vis.Chessboard.SquareToPosition(sq)) < 0.001f)
                        board[(7 - sq / 8) * 9 + sq % 8] = Letter((int)piece.Type, piece.Color == ChessConstants.PieceColor.White);
                }
            }
            return new string(board);
        }

        // The simulation's squares (its square 0 is a8).
        static string Simulated() => string.Concat(SimBoard.squares.Select((p, i) =>
            (p == 0 ? "." : Letter(System.Math.Abs(p), p > 0).ToString()) + (i % 8 == 7 && i < 63 ? "/" : "")));

        /// <summary>
        /// Simulated writes the simulation's squares in the same 71-character form: a dot for 0, a
        /// letter from the value's sign and size, and a slash after every eighth square except the
        /// last. The expected FEN and both views therefore compare character by character.
        /// </summary>
        static void AssertBoard(string fen)
        {
            Assert.Equal(Expand(fen), Seen());
            Assert.Equal(Expand(fen), Simulated());
        }

        // Squares under the shown board overlays drawn with a material.
        static string Lit(Material material) => string.Join(" ", Object.FindObjectsOfType<Renderer>()
            .Where(r => r.gameObject.activeInHierarchy && r.sharedMaterial == material)
            .Select(r => ChessConstants.Chess.SquareStrings[Vis.Chessboard.PositionToSquare(r.transform.position)]).OrderBy(s => s));

        // Opens the move-history tab (if not open) and returns its blade.
        static BladeMenuMoveHistory HistoryBlade()
        {
            // Blade 3 is the move history. The shown blade's tab button is disabled, so the tab is
            // pressed only when that blade is hidden.
            BladeMenuTabs tabs = Scene.Find<BladeMenuTabs>();
            if (!tabs.bladeMenus[3].gameObject.activeInHierarchy) Scene.Press(tabs.tabButtons[3]);
            return (BladeMenuMoveHistory)tabs.bladeMenus[3];
        }

        /// <summary>
        /// Joins every Text under the history panel in order, so an empty history gives "" and a
        /// game gives moves like "e2-e4 e7-e5".
        /// </summary>
        static string History() => string.Join(" ", HistoryBlade().historyPanel.GetComponentsInChildren<Text>().Select(t => t.text));

        /// <summary>
        /// Before the start button the board takes no selection. After it, the board does and the
        /// start button is disabled.
        /// </summary>
        [Fact]
        public void StartButtonStartsAGameWithTheUserOnWhite()
        {
            Scene.Start();
            Assert.False(BoardSelectable);

            Scene.Press(ChessBlade.startSingleplayerButtonObject);

            Assert.True(Scene.Find<ChessUI>().UserIsPlayingWhite());
            Assert.True(BoardSelectable);
            Assert.False(Enabled(ChessBlade.startSingleplayerButtonObject));
            AssertBoard(Initial);
        }

        [Fact]
        public void GazeAndControllerPickAndPlacePieces()
        {
            StartGame();
            // Lit lists, sorted and space-separated, the squares under active renderers drawn with
            // the given material; "" means nothing is highlighted.
            Material selected = Vis.Chessboard.SelectedPieceMaterial;

            // Dwell lifts a pawn; looking away puts it back.
            Look("e2", 3f);
            // Only Seen is compared here: the lifted pawn is off its square in the scene, while
            // the simulation still has it on e2.
            Assert.Equal(Expand("rnbqkbnr/pppppppp/8/8/8/8/PPPP1PPP/RNBQKBNR"), Seen());
            Assert.Equal("e2", Lit(selected));
            LookAway();
            AssertBoard(Initial);
            Assert.Equal("", Lit(selected));

            // The button picks the knight; an illegal square puts it back.
            Click("g1");
            Assert.Equal("g1", Lit(selected));
            // A knight on g1 cannot reach g3, so this second click cancels the selection instead
            // of moving.
            Click("g3");
            AssertBoard(Initial);
            Assert.Equal("", Lit(selected));

            // Three seconds of dwell on e2, then on e4, makes the move without the controller.
            // Both squares then carry the last-move highlight. The board locks while black is to
            // move.
            Look("e2", 3f);
            Look("e4", 3f);
            AssertBoard("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR");
            Assert.Equal("e2 e4", Lit(Vis.Chessboard.LastMoveMaterial));
            Assert.False(BoardSelectable);
        }

        [Fact]
        public void CastlingEnPassantAndPromotionLookRightOnTheBoard()
        {
            StartGameAgainstSelf();
            // e5d6 is the en passant capture. c7b8 captures and promotes, and the board shows a
            // queen; e1g1 and e8g8 castle both sides.
            Play("e2e4 a7a6 e4e5 d7d5 e5d6");
            AssertBoard("rnbqkbnr/1pp1pppp/p2P4/8/8/8/PPPP1PPP/RNBQKBNR");
            Play("g8f6 d6c7 a6a5 c7b8");
            AssertBoard("rQbqkb1r/1p2pppp/5n2/p7/8/8/PPPP1PPP/RNBQKBNR");
            Play("a8b8 g1f3 e7e6 f1e2 f8e7 e1g1 e8g8");
            AssertBoard("1rbq1rk1/1p2bppp/4pn2/p7/8/5N2/PPPPBPPP/RNBQ1RK1");
            // History notation as checked here: '-' for a quiet move, 'x' for a capture, "=Q" for
            // promotion and "0-0" for castling.
            Assert.EndsWith("e5xd6 g8-f6 d6xc7 a6-a5 c7xb8=Q a8xb8 g1-f3 e7-e6 f1-e2 f8-e7 0-0 0-0", History());
        }

        [Fact]
        public void AIAnswersAsBlackAfterItsThinkDelay()
        {
            StartGame();
            Click("e2");
            // A zero-length look and a raw press, without the helper's extra 0.1 s, so the time of
            // white's move is caught within one short RunUntil.
            Look("e4", 0f);
            OVRInput.Press(OVRInput.Button.One);
            RunUntil(() => SimBoard.moves.Count == 1, 0.1f);
            float moved = Time.time;
            RunUntil(() => SimBoard.moves.Count == 2, 5f);

            Assert.True(SimBoard.whiteTurnToMove);
            // The reply must come no sooner than AIWaitMinTime. It may come up to 0.1 s after
            // AIWaitMaxTime, to allow for the frame steps.
            Assert.InRange(Time.time - moved, Game.AIWaitMinTime, Game.AIWaitMaxTime + 0.1f);

            // A reply still held back when the game is started again does not reach the new game.
            StartGame();
            Play("e2e4");
            Scene.Run(0.3f);
            Scene.Find<Main>().StartChess();
            // Three seconds of frames after the restart give any held-back reply time to arrive on
            // the board.
            Scene.Run(3f);
            AssertBoard(Initial);
        }

        [Fact]
        public void CheckAndMateShowTheirDialogsAndEndSelection()
        {
            StartGameAgainstSelf();
            // f8b4 is a bishop check on the white king; c2c3 blocks it and the check dialog goes
            // away.
            Play("d2d4 e7e6 e2e4 f8b4");
            Assert.True(Shown(Gui.checkDialog));
            Play("c2c3");
            Assert.False(Shown(Gui.checkDialog));

            StartGameAgainstSelf();
            // Fool's mate against white, the user's side, shows only the loss dialog. A click
            // afterwards highlights nothing.
            Play("f2f3 e7e5 g2g4 d8h4");
            Assert.True(Shown(Gui.lossDialog));
            Assert.False(Shown(Gui.checkDialog) || Shown(Gui.winDialog));
            Click("e2");
            Assert.Equal("", Lit(Vis.Chessboard.SelectedPieceMaterial));

            StartGameAgainstSelf();
            // White mates with Qxf7, which shows the win dialog and locks the board.
            Play("e2e4 e7e5 f1c4 b8c6 d1h5 g8f6 h5f7");
            Assert.True(Shown(Gui.winDialog));
            Assert.False(BoardSelectable);

            // A dialog left unset is skipped.
            StartGameAgainstSelf();
            Gui.checkDialog = null;
            // The check and its block still play through with no check dialog set.
            Play("d2d4 e7e6 e2e4 f8b4 c2c3");
            AssertBoard("rnbqk1nr/pppp1ppp/4p3/8/1b1PP3/2P5/PP3PPP/RNBQKBNR");
        }

        // The second game captures 30 pieces, which also fills both sides' capture slots.
        [Fact]
        public void StalemateAndInsufficientMaterialShowTheDrawDialog()
        {
            StartGameAgainstSelf();
            // The game ends in stalemate, which shows the draw dialog and marks the simulation's
            // game over.
            Play("e2e3 a7a5 d1h5 a8a6 h5a5 h7h5 h2h4 a6h6 a5c7 f7f6 c7d7 e8f7 d7b7 d8d3 b7b8 d3h7 b8c8 f7g6 c8e6");
            Assert.True(Shown(Gui.drawDialog));
            Assert.True(Scene.Find<ChessSimulation>().IsGameOver);

            StartGameAgainstSelf();
            Play("d2d4 e7e5 d4e5 d8g5 c1g5 f7f6 g5f6 g8f6 e5f6 g7f6 d1d7 c8d7 b1a3 f8a3 b2a3 d7h3 g1h3 h8g8 h3g5 f6g5 f2f4 g5f4 " +
                "g2g3 f4g3 h2g3 g8g3 h1h7 g3a3 h7c7 a3a2 a1a2 b8d7 c7d7 e8d7 a2a7 a8a7 f1g2 a7a2 g2b7 a2c2 b7c8 d7c8 e1d1 c2e2");
            // The black rook on e2 is still material that can mate, so there is no draw yet. The
            // draw comes only when the king takes it and two bare kings remain.
            Assert.False(Shown(Gui.drawDialog));
            Play("d1e2");
            Assert.True(Shown(Gui.drawDialog));
            Assert.False(BoardSelectable);
            Assert.True(Scene.Find<ChessSimulation>().IsGameOver);
            AssertBoard("2k5/8/8/8/8/8/4K3/8");
        }

        [Fact]
        public void MovesAreListedInTheHistoryBlade()
        {
            StartGameAgainstSelf();
            Play("e2e4 e7e5 d2d4 e5d4 f1c4 f8b4 c2c3 d4c3 d1h5 b8c6 h5f7");

            // A '+' marks check and "++" mate, after the move text.
            Assert.Equal("e2-e4 e7-e5 d2-d4 e5xd4 f1-c4 f8-b4+ c2-c3 d4xc3 d1-h5 b8-c6 h5xf7++", History());
        }

        // The AI (difficulty 0) answers e4 with Nc6 and d4 with Nxd4; the queen takes back.
        [Fact]
        public void DpadTakesBackAndReplaysAFullMoveAgainstTheAI()
        {
            StartGame();
            PlayAgainstAI("e2e4", "d2d4", "d1d4");
            const string knightTookPawn = "r1bqkbnr/pppppppp/8/8/3nP3/8/PPP2PPP/RNBQKBNR";

            // Each D-pad press steps a whole move pair. The first left press takes back Qxd4 and
            // the AI's reply. The second takes back d4 and Nxd4. Right then replays d4 and Nxd4.
            Press(OVRInput.Button.DpadLeft);
            AssertBoard(knightTookPawn);
            Press(OVRInput.Button.DpadLeft);
            AssertBoard("r1bqkbnr/pppppppp/2n5/8/4P3/8/PPPP1PPP/RNBQKBNR");
            Press(OVRInput.Button.DpadRight);
            AssertBoard(knightTookPawn);
        }

        [Fact]
        public void HistoryUndoAndRedoRestoreCapturesEnPassantAndPromotion()
        {
            StartGameAgainstSelf();
            Play("e2e4 a7a6 e4e5 d7d5 e5d6 g8f6 d6c7 a6a5 c7b8 a8b8");
            BladeMenuMoveHistory history = HistoryBlade();

            // A history undo also removes two plies. This one takes back a8xb8 and c7xb8=Q,
            // leaving the white pawn on c7.
            Scene.Press(history.undoButtonObject);
            AssertBoard("rnbqkb1r/1pP1pppp/5n2/p7/8/8/PPPP1PPP/RNBQKBNR");
            Scene.Press(history.undoButtonObject);
            Scene.Press(history.undoButtonObject);
            // Three undos in all take the game back to just after d7d5, with the pawn taken en
            // passant back on d5.
            AssertBoard("rnbqkbnr/1pp1pppp/p7/3pP3/8/8/PPPP1PPP/RNBQKBNR");

            for (int i = 0; i < 3; i++) Scene.Press(history.redoButtonObject);
            AssertBoard("1rbqkb1r/1p2pppp/5n2/p7/8/8/PPPP1PPP/RNBQKBNR");
            // A move made after redoing continues from the redone position.
            Play("g1f3");
            AssertBoard("1rbqkb1r/1p2pppp/5n2/p7/8/5N2/PPPP1PPP/RNBQKB1R");

            // White's promotion is taken back, then black promotes: a black queen appears.
            StartGameAgainstSelf();
            // g7h8 promotes white's pawn. The single undo removes it and black's h3g2 capture,
            // leaving white's pawn on g7 and black's on h3.
            Play("h2h4 g7g5 h4g5 h7h5 g5g6 h5h4 g6g7 h4h3 g7h8 h3g2");
            Scene.Press(HistoryBlade().undoButtonObject);
            Play("a2a3 h3g2 a3a4 g2h1");
            AssertBoard("rnbqkbnr/ppppppP1/8/8/P7/8/1PPPPP2/RNBQKBNq");
        }

        [Fact]
        public void DifficultySliderSetsTheEngineDepthsAndIsAppliedAtTheNextStart()
        {
            string data = Scene.NewDataFolder();
            Scene.Start(data);
            Transform slider = ChessBlade.difficultyButtonObject.transform;
            // Aims at the point 5/9 of the slider's width from its left end, which is (5/9 - 0.5),
            // about 0.056 widths right of its centre, and dwells there for 3.5 s; the stored
            // difficulty must then be 5.
            Scene.Gaze(slider.position + Quaternion.Rotate(slider.rotation, Vector3.right) * (5f / 9f - 0.5f) * slider.lossyScale.x, 3.5f);
            LookAway();
            Assert.Equal(5, PlayerPrefs.GetInt("MTC_Setting_Difficulty"));

            // The same data folder is reused, so the saved difficulty is what this start applies
            // to the slider and the engine.
            StartGame(data);
            cgEngine engine = Scene.Find<cgEngine>();
            Assert.Equal(5f, ChessBlade.difficultyButtonObject.GetComponent<Slider>().value);
            // The label's text follows the slider (SliderValueUIText, one-based).
            Assert.Equal("Difficulty 6", ChessBlade.GetComponentsInChildren<SliderValueUIText>()[0].GetComponent<Text>().text);
            Assert.Equal((2, 3, 2), (engine.SearchDepthWeak, engine.SearchDepthStrong, engine.SearchDepthEndGame));
        }

        [Fact]
        public void NextBoardAndPieceSetButtonsSwapThePrefabsAndTheBoardIsRestoredAtTheNextStart()
        {
            string data = Scene.NewDataFolder();
            Scene.Start(data);
            Assert.Equal("Wood", Vis.Chessboard.Label);

            // One press of each button moves from the first choice to the next: the board becomes
            // "Marble", saved as index 1, and the pieces become ones named with "Modern_".
            Scene.Press(ChessBlade.chessBoardButtonObject);
            Scene.Press(ChessBlade.chessPieceSetButtonObject);
            Assert.Equal("Marble", Vis.Chessboard.Label);
            Assert.Equal(1, PlayerPrefs.GetInt("MTC_Setting_Chessboard"));
            Assert.All(Object.FindObjectsOfType<ChessPiece>(), piece => Assert.StartsWith("Modern_", piece.name));
            Scene.Press(ChessBlade.startSingleplayerButtonObject);
            Game.SetOpponentType(ChessGame.OpponentType.Self);
            // A move with the swapped prefabs must still show and simulate correctly.
            Play("e2e4");
            AssertBoard("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR");

            // Restarting with the same data folder brings back the saved board.
            Scene.Start(data);
            Assert.Equal("Marble", Vis.Chessboard.Label);
        }

        [Fact]
        public void StopButtonStartsAFreshGameAndReenablesTheOptions()
        {
            StartGame();
            Play("e2e4");
            RunUntil(() => SimBoard.whiteTurnToMove, 3f);
            // Keeps the blade from this scene so every check below reads the same instance.
            BladeMenuMTChess blade = ChessBlade;

            Scene.Press(blade.resignButtonObject);

            AssertBoard(Initial);
            Assert.True(Enabled(blade.startSingleplayerButtonObject) && Enabled(blade.chessBoardButtonObject) && Enabled(blade.randomMultiplayerButtonObject));
            Assert.False(Enabled(blade.resignButtonObject));
            Assert.Equal("", History());
            // History() left the history blade open, so the chess blade's tab is pressed before
            // its start button.
            Scene.Press(Scene.Find<BladeMenuTabs>().tabButtons[0]);
            Scene.Press(blade.startSingleplayerButtonObject);
            Play("d2d4");
            Assert.StartsWith("d2-d4 ", History());
        }

        [Fact]
        public void StopButtonLeavesNothingToReplayInTheNextGame()
        {
            StartGame();
            PlayAgainstAI("b1a3", "a3b5", "b5c7");
            // Takes back a move pair so the stopped game still holds something to replay.
            Press(OVRInput.Button.DpadLeft);
            Scene.Press(ChessBlade.resignButtonObject);
            Scene.Press(Scene.Find<BladeMenuTabs>().tabButtons[0]);
            Scene.Press(ChessBlade.startSingleplayerButtonObject);

            // Console output is captured only around the D-pad press and is restored before any
            // assertion. An "Error:" line would show that the old game's moves were replayed into
            // the new one.
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            Press(OVRInput.Button.DpadRight);
            System.Console.SetOut(console);
            AssertBoard(Initial);
            Assert.DoesNotContain("Error:", log.ToString());
        }
    }
}
