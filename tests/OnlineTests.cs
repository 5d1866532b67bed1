/*
 * Plays two-player sessions end to end. Each test starts user A's scene in this process and,
 * through Other, launches user B as a child process. It then alternates between pressing controls
 * in A's scene and writing commands to B's standard input. A's side is checked directly on its
 * scene objects; B's side is checked by matching the "> name value" lines that B prints when a
 * watched value changes. While waiting, Until keeps A's frames running, because a test that waited
 * without framing A would stall the session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Oculus.Platform;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Online play between two programs: this process is user A (id 1001, the lower), the scene runs
    // here; user B (1002) is a second program, this assembly started as a program (Peer.cs).
    public class OnlineTests
    {
        // User B's program: keeps what it prints, takes commands, is killed when disposed.
        sealed class Other : IDisposable
        {
            /// <summary>
            /// Child program for user B, started in the constructor and killed with its whole
            /// process tree in Dispose.
            /// </summary>
            readonly Process process;
            /// <summary>
            /// Every line B has printed, in arrival order. The reader thread appends to it and the
            /// test thread reads it, so both sides lock on this list.
            /// </summary>
            readonly List<string> lines = new List<string>();

            /// <summary>
            /// Blocks for up to 20 s of real time until B reports its first state, and fails the
            /// test if B never does.
            /// </summary>
            public Other()
            {
                // Uses the host named by DOTNET_HOST_PATH when that variable is set, otherwise
                // whatever "dotnet" resolves to on the path.
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                // Runs this test assembly itself as the child's program.
                start.ArgumentList.Add(typeof(Peer).Assembly.Location);
                // Makes the child's platform layer act as user B (1002).
                start.Environment["OCULUS_USER"] = "B";
                // B gets a fresh data folder so its saved settings stay apart from A's.
                start.Environment["PLAYER_DATA_DIR"] = Scene.NewDataFolder();
                process = Process.Start(start);
                // Runs on a reader thread. At end of stream e.Data is null; it is still stored,
                // and Saw skips it.
                process.OutputDataReceived += (sender, e) =>
                {
                    lock (lines)
                    {
                        lines.Add(e.Data);
                    }
                };
                // Reading starts only after the handler is attached. If the output were never
                // read, the child could block once its output pipe filled.
                process.BeginOutputReadLine();
                // Its scene runs (and its port answers) once it prints what it sees.
                if (!SpinWait.SpinUntil(() => Saw("invited False"), 20000))
                {
                    // Kills B before failing, so a failed start leaves no child process behind.
                    Dispose();
                    Assert.Fail("B did not start");
                }
            }

            /// <summary>
            /// Prefix match against every line seen so far. Saw("history f2-f3") also matches "&gt;
            /// history f2-f3 e7-e5". Because Peer prints only on change, this asks whether B ever
            /// showed the value, not whether it shows it now.
            /// </summary>
            public bool Saw(string line)
            {
                lock (lines)
                {
                    return lines.Any(l => l != null && l.StartsWith("> " + line));
                }
            }

            /// <summary>
            /// Sends one command line, which Peer queues and acts on during a later frame of its
            /// own.
            /// </summary>
            public void Tell(string command) => process.StandardInput.WriteLine(command);

            public void Dispose()
            {
                process.Kill(true);
                process.Dispose();
            }
        }

        // Runs A's frames, paced so B's packets arrive meanwhile, until cond holds (real seconds at most).
        static bool Until(Func<bool> cond, double seconds = 10)
        {
            // Each pass runs one 0.05 s game frame and then sleeps 5 ms, so A's game time runs
            // well ahead of real time while B's packets arrive. The limit counts real seconds.
            var clock = Stopwatch.StartNew();
            while (!cond() && clock.Elapsed.TotalSeconds < seconds)
            {
                Player.Frame(0.05f);
                Thread.Sleep(5);
            }
            // Checks once more, so a condition first met on the final frame still counts.
            return cond();
        }

        static void StartA()
        {
            // Set before the scene starts, so A's platform layer comes up as user A (1001).
            Environment.SetEnvironmentVariable("OCULUS_USER", "A");
            Scene.Start();
        }

        // The blades, also while their tab is not shown.
        static GUIWindow Blade(int tab) => Scene.Find<BladeMenuTabs>().bladeMenus[tab];
        /// <summary>
        /// The indexes 0, 2 and 3 follow the order of bladeMenus. Peer casts indexes 2 and 3 the
        /// same way.
        /// </summary>
        static BladeMenuMTChess Chess => (BladeMenuMTChess)Blade(0);
        static BladeMenuSocial Social => (BladeMenuSocial)Blade(2);
        static BladeMenuMoveHistory History => (BladeMenuMoveHistory)Blade(3);
        /// <summary>
        /// Reads the Selectable's interactable flag. A control without a Selectable throws.
        /// </summary>
        static bool On(GameObject control) => control.GetComponent<Selectable>().interactable;
        /// <summary>
        /// Formats a seat's position with Peer.Place, so positions from both processes are compared
        /// as the same two-decimal text; (4, 0, 4.5) becomes "4.00,0.00,4.50".
        /// </summary>
        static string Seat(bool opponent) => Peer.Place((opponent ? Scene.Find<GameRoom>().GetDefaultOpponentLocation() : Scene.Find<GameRoom>().GetDefaultLocation()).position);
        /// <summary>
        /// Joins every Text under the history panel, inactive ones included, with single spaces.
        /// This is the same formula as Peer's "history" line, so both sides produce comparable
        /// strings.
        /// </summary>
        static string Moves() => string.Join(" ", History.historyPanel.gameObject.GetComponentsInChildren<Text>(true).Select(t => t.text));

        // A opens the social blade and presses connect on B; B accepts the invite.
        static void Connect(Other b)
        {
            // Opens the social blade from the chess blade's invite button.
            Scene.Press(Chess.inviteMultiplayerButtonObject);
            GameObject connect = Social.slot1Object.GetComponentInChildren<Button>().gameObject;
            // B's connect button is enabled only when B shows as online, which Other's constructor
            // has already waited for.
            Assert.True(On(connect));
            Scene.Press(connect);
            Assert.True(Social.requestPopup.gameObject.activeSelf);
            // The invite reaches B only over the network while A keeps framing, hence Until rather
            // than an immediate check.
            Assert.True(Until(() => b.Saw("invited True")));
            b.Tell("press AcceptInviteButton");
            // A's voice popup appearing is used as the sign that the session has connected.
            Assert.True(Until(() => Social.VOIPPopup.gameObject.activeSelf));
        }

        /// <summary>
        /// Before B exists, both friends are gray and cannot be connected to. After B starts, A's
        /// list changes only at its periodic refresh: still gray after 10 s, then white after 5 s
        /// more.
        /// </summary>
        [Fact]
        public void SocialBladeListsFriendsByPresenceAndRefreshesEvery15Seconds()
        {
            StartA();
            Scene.Press(Chess.inviteMultiplayerButtonObject);
            BladeMenuSocial social = Social;
            Text b = social.slot1Object.GetComponent<Text>(), c = social.slot2Object.GetComponent<Text>();
            GameObject connectB = social.slot1Object.GetComponentInChildren<Button>().gameObject;
            Assert.Equal(("B", "C"), (b.text, c.text));
            Assert.Equal((Color.gray, Color.gray), (b.color, c.color));
            Assert.False(On(connectB));
            Assert.False(social.slot3Object.activeSelf || social.slot4Object.activeSelf);
            Assert.Equal("Page 1 of 1", social.pageOfText.text);
            Assert.False(On(social.previousButtonObject) || On(social.nextButtonObject));

            // B is started only after the first checks, so the first listing shows everyone
            // offline.
            using var other = new Other();
            Scene.Run(10f);
            Assert.Equal(Color.gray, b.color);
            Scene.Run(5f);
            Assert.Equal((Color.white, Color.gray), (b.color, c.color));
            Assert.True(On(connectB));
            Assert.False(On(c.GetComponentInChildren<Button>().gameObject));
        }

        [Fact]
        public void InviteConnectsHostAndGuestWithSeatsNamesVoiceAndAvatars()
        {
            StartA();
            using var b = new Other();
            // B's head position is set before connecting, so A's copy of B's avatar should ease to
            // (0.1, 0.2, 0.3).
            b.Tell("head 0.1 0.2 0.3");
            Connect(b);

            // A, the lower id, is White and sits at the default seat. B reports itself as guest at
            // the opponent seat, playing Black.
            Assert.Equal(ChessConstants.PieceColor.White, Scene.Find<ChessUI>().UserColor);
            Assert.Equal(Seat(false), Peer.Place(Camera.main.transform.parent.position));
            Assert.True(Until(() => b.Saw("started guest " + Seat(true)) && b.Saw("color Black")));
            // During an online game, A's single-player, random-match, difficulty and room buttons
            // are disabled and resign is enabled.
            Assert.False(On(Chess.startSingleplayerButtonObject) || On(Chess.randomMultiplayerButtonObject)
                || On(Chess.difficultyButtonObject) || On(((BladeMenuMain)Blade(1)).environmentButtonObject));
            Assert.True(On(Chess.resignButtonObject));
            // Both sides list A as player 1 and B as player 2.
            Assert.True(Until(() => History.player1Name.text + " " + History.player2Name.text == "A B" && b.Saw("names A B")));
            // Voice: the host starts it to B, B accepts A's request and is connected; both mouths play the other.
            Assert.Equal(1002ul, Scene.Find<AvatarManager>().GetMouthObject().GetComponent<VoipAudioSourceHiLevel>().senderID);
            Assert.True(Until(() => b.Saw("voice 1001") && b.Saw("voice-connected 1001")));
            Assert.True(On(Social.muteSelfButtonObject) && On(Social.muteOpponentButtonObject));

            // Each side shows the other's avatar at the other's seat, eased to its head pose.
            Transform root = GameObject.Find("AvatarRoot").transform;
            // AvatarRoot holds exactly one child, B's avatar, whose local position must settle
            // within 1 mm of B's head position. The easing takes frames, hence Until.
            Assert.True(Until(() => root.childCount == 1 && Vector3.Distance(root.GetChild(0).localPosition, new Vector3(0.1f, 0.2f, 0.3f)) < 0.001f));
            // A shows B's avatar at the opponent seat, and B shows A's avatar at A's seat.
            Assert.Equal(Seat(true), Peer.Place(root.position));
            Assert.True(Until(() => b.Saw("avatar " + Seat(false) + " 1")));

            // Muting self changes the system microphone state. Muting the opponent sets mute on
            // the mouth's AudioSource. Each unmute is a separate button from its mute button.
            Scene.Press(Social.muteSelfButtonObject);
            Assert.Equal(VoipMuteState.Muted, Voip.GetSystemVoipMicrophoneMuted());
            Scene.Press(Social.unmuteSelfButtonObject);
            Assert.Equal(VoipMuteState.Unmuted, Voip.GetSystemVoipMicrophoneMuted());
            AudioSource mouth = Scene.Find<AvatarManager>().GetMouthObject().GetComponent<AudioSource>();
            Scene.Press(Social.muteOpponentButtonObject);
            Assert.True(mouth.mute);
            Scene.Press(Social.unmuteOpponentButtonObject);
            Assert.False(mouth.mute);
        }

        [Fact]
        public void MovesDrawAndResignTravelBothWays()
        {
            StartA();
            using var b = new Other();
            Connect(b);
            ChessGame game = Scene.Find<ChessGame>();
            var heard = new List<string>();
            // Callbacks are registered before any draw or resign happens, so heard records both
            // events.
            game.RegisterOpponentAcceptDrawCallback(() => heard.Add("draw"));
            game.RegisterOpponentResignCallback(() => heard.Add("resign"));

            // A (White) moves by gaze; B answers by command. f3, e5, g4 and then the queen from d8
            // to h4 end the game with mate, logged with the "++" suffix.
            Peer.Move("f2", "f3");
            Assert.True(Until(() => b.Saw("history f2-f3")));
            b.Tell("move e7 e5");
            Assert.True(Until(() => Moves() == "f2-f3 e7-e5"));
            Peer.Move("g2", "g4");
            Assert.True(Until(() => b.Saw("history f2-f3 e7-e5 g2-g4")));
            b.Tell("move d8 h4");
            // A sees the loss dialog and B sees the win dialog.
            Assert.True(Until(() => Scene.Find<ChessGUI>().lossDialog.gameObject.activeSelf));
            Assert.Equal("f2-f3 e7-e5 g2-g4 d8-h4++", Moves());
            Assert.True(Until(() => b.Saw("result win")));

            // The chess tab is shown first because GameObject.Find only finds active objects, and
            // the draw button sits on that tab.
            Scene.Press(GameObject.Find("ChessTabButton"));
            Scene.Press(GameObject.Find("OfferDrawButton"));
            Assert.True(Until(() => b.Saw("offered-draw")));
            b.Tell("press AcceptDrawButton");
            Assert.True(Until(() => heard.Contains("draw")));

            // B resigns: A hears it, both leave the game, A gets a fresh board and its options back.
            b.Tell("press ResignButton");
            Assert.True(Until(() => Social.disconnectPopup.gameObject.activeSelf));
            Assert.True(Until(() => heard.Contains("resign")));
            Assert.True(Until(() => b.Saw("ended")));
            ChessVisualization vis = Scene.Find<ChessVisualization>();
            // f2 was emptied by A's first move, so a White piece on it again shows the board was
            // reset.
            Assert.Equal(ChessConstants.PieceColor.White, vis.GetChessPieceColor(ChessConstants.Chess.SquareIndexDictionary["f2"]));
            Assert.True(On(Chess.startSingleplayerButtonObject) && On(Chess.difficultyButtonObject));
            Assert.False(On(Chess.resignButtonObject));
        }

        [Fact]
        public void RandomMatchPairsBothAndStartsTheGameAndDismissingLeavesTheQueue()
        {
            StartA();
            using var b = new Other();
            Scene.Press(Chess.randomMultiplayerButtonObject);
            Assert.True(Chess.randomMatchMakerPopup.gameObject.activeSelf);
            // Opening and then dismissing the popup has to take A out of the queue; otherwise B's
            // search below would pair at once.
            Scene.Press(GameObject.Find("RandomMatchMakerDismissButton"));
            Assert.False(Chess.randomMatchMakerPopup.gameObject.activeSelf);

            b.Tell("press RandomMatchMakerButton");
            Assert.True(Until(() => b.Saw("matching True")));
            // Only frames A for about 3 real seconds so a wrong pairing would have time to show;
            // the result is ignored.
            Until(() => false, 3);
            Assert.False(b.Saw("color Black"));

            // With B still queued, A queuing again pairs them: A White, B Black, and B's search
            // popup closes.
            Scene.Press(Chess.randomMultiplayerButtonObject);
            Assert.True(Until(() => Scene.Find<ChessUI>().UserColor == ChessConstants.PieceColor.White));
            Assert.True(Until(() => b.Saw("color Black") && b.Saw("matching False")));
            Assert.False(Chess.randomMatchMakerPopup.gameObject.activeSelf);
        }

        [Fact]
        public void DeveloperPanelShowsUserFriendsRoomAndConnectionFromThePlatform()
        {
            StartA();
            using var b = new Other();
            // Nothing in the game opens the developer menu; a developer calls ShowMainMenu.
            Func<string, string> open = button =>
            {
                // Shows the main menu before each press, because opening a section leaves it. The
                // section object is named after the button minus "Button": "UserInfoButton" gives
                // "Menu_UserInfo". The first Text under it is read.
                Scene.Find<DeveloperUI>().ShowMainMenu();
                Scene.Press(GameObject.Find(button));
                return GameObject.Find("Menu_" + button.Replace("Button", "")).GetComponentInChildren<Text>().text;
            };
            Assert.Equal("<b>User Info</b>\nOculus ID: A\nID: 1001\n", open("UserInfoButton"));
            // Opened twice, it lists each online friend once.
            open("FriendsListButton");
            open("FriendsListButton");
            UIUserListBoxItem[] items = GameObject.Find("Menu_FriendsList").GetComponentsInChildren<UIUserListBoxItem>();
            Assert.Equal("B", Assert.Single(items).GetComponentInChildren<Text>().text);
            Assert.True(items[0].GetComponentInChildren<Button>().gameObject.activeSelf);

            // B queues first, then A. Once paired, the voice popup marks the connected room.
            b.Tell("press RandomMatchMakerButton");
            Scene.Press(Chess.randomMultiplayerButtonObject);
            Assert.True(Until(() => Social.VOIPPopup.gameObject.activeSelf));
            // The room id differs from run to run, so only its digits are matched.
            Assert.Matches(@"^<b>Room Info</b>\n\nID: \d+\nOwner: A\nUsers: 2\nA\nB\n$", open("RoomInfoButton"));
            // From A's side, the connection is to user 1002.
            Assert.Equal("<b>Connection Info</b>\n\nID: 1002\nState: Connected\n", open("ConnectionInfoButton"));
        }
    }
}
