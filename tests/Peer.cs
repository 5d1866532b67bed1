/*
 * Runs as user B's program. A background thread feeds standard-input lines into a queue while the
 * main thread builds the scene, registers game and voice callbacks, and runs frames. After each
 * frame, Say reports the watched values, and only changed values are printed. At most one queued
 * command is then carried out and acknowledged with a "done" line. The loop ends on "quit", at end
 * of input, when the player quits, or after 30 s of real time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Oculus.Platform;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    // The second program of the online tests: the Tests assembly started as a program,
    //   OCULUS_USER=B PLAYER_DATA_DIR=<folder> dotnet <bin>/Tests.dll
    // Being test code, it sets the app-store stand-in entitled, runs the example's scene at about
    // five times real time, does what its standard input says, a command a line ("press <control>",
    // "move e7 e5", "head x y z", "quit"), and prints what it sees as "> name value" lines.
    // It ends by itself after 30 s.
    static class Peer
    {
        /// <summary>
        /// Last printed text for each name. The first value of each name is always printed; repeats
        /// are suppressed.
        /// </summary>
        static readonly Dictionary<string, string> seen = new Dictionary<string, string>();

        static void Main()
        {
            // Console.ReadLine blocks, so input is read on its own background thread; that thread
            // does not keep the process alive. End of input is turned into "quit".
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            // The folder chosen by Other in the test process.
            Scene.Build(Environment.GetEnvironmentVariable("PLAYER_DATA_DIR"));
            Player.Load();
            ChessGame game = Scene.Find<ChessGame>();
            // Reports role and rig position in Place's format, which A compares with Seat(true).
            game.RegisterCallbackMultiplayerGameStarted(host => Say("started", (host ? "host " : "guest ") + Place(Camera.main.transform.parent.position)));
            game.RegisterCallbackMultiplayerGameEnded(() => Say("ended", Time.frame));
            game.RegisterOpponentOfferDrawCallback(() => Say("offered-draw", Time.frame));
            BladeMenuTabs tabs = Scene.Find<BladeMenuTabs>();
            var social = (BladeMenuSocial)tabs.bladeMenus[2];
            var history = (BladeMenuMoveHistory)tabs.bladeMenus[3];
            GUIWindow matching = Scene.Find<BladeMenuMTChess>().randomMatchMakerPopup;
            ChessGUI gui = Scene.Find<ChessGUI>();
            ChessUI ui = Scene.Find<ChessUI>();
            GameObject mouth = Scene.Find<AvatarManager>().GetMouthObject();
            Transform avatars = GameObject.Find("AvatarRoot").transform;
            // The voice manager is held in a private field of OculusPlatform, so it is read by
            // reflection to subscribe to OnConnect.
            var voip = (OculusVoipManager)typeof(OculusPlatform).GetField("voipManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scene.Find<OculusPlatform>());
            voip.OnConnect += peer => Say("voice-connected", peer.ID);

            var clock = Stopwatch.StartNew();
            // Stopwatch counts real time; each frame advances the game by 0.05 s.
            while (!Player.HasQuit && clock.Elapsed.TotalSeconds < 30)
            {
                Player.Frame(0.05f);
                Thread.Sleep(10);
                Say("invited", social.invitedPopup.gameObject.activeSelf);
                Say("matching", matching.gameObject.activeSelf);
                Say("color", ui.UserColor);
                Say("names", history.player1Name.text + " " + history.player2Name.text);
                // Reports 0 while the mouth has no VoipAudioSourceHiLevel.
                Say("voice", mouth.GetComponent<VoipAudioSourceHiLevel>()?.senderID ?? 0);
                Say("avatar", Place(avatars.position) + " " + avatars.childCount);
                Say("result", gui.winDialog.gameObject.activeSelf ? "win" : gui.lossDialog.gameObject.activeSelf ? "loss" : "none");
                Say("history", string.Join(" ", history.historyPanel.gameObject.GetComponentsInChildren<Text>(true).Select(t => t.text)));
                // Takes no more than one command per frame, so commands run in order with frames
                // between them.
                if (!commands.TryTake(out string command))
                {
                    continue;
                }
                // Split on single spaces, so each command needs the word count shown in the usage
                // line. An unknown first word does nothing but is still acknowledged with "done".
                string[] word = command.Split(' ');
                if (word[0] == "quit")
                {
                    break;
                }
                if (word[0] == "press")
                {
                    Scene.Press(GameObject.Find(word[1]));
                }
                else if (word[0] == "move")
                {
                    Move(word[1], word[2]);
                }
                else if (word[0] == "head")
                {
                    // Sets the camera's position relative to the rig.
                    Camera.main.transform.localPosition = new Vector3(Number(word[1]), Number(word[2]), Number(word[3]));
                }
                Say("done", command);
            }
        }

        // Looks away, then at each square long enough to pick up the piece and put it down.
        internal static void Move(string from, string to)
        {
            // Looking straight up first clears any current gaze target, so the first square's
            // dwell starts fresh.
            Transform head = Camera.main.transform;
            head.LookAt(head.position + Vector3.up);
            Scene.Run(0.5f);
            ChessVisualization vis = Scene.Find<ChessVisualization>();
            Scene.Gaze(vis.Chessboard.SquareToPosition(ChessConstants.Chess.SquareIndexDictionary[from]), 3f);
            Scene.Gaze(vis.Chessboard.SquareToPosition(ChessConstants.Chess.SquareIndexDictionary[to]), 3f);
        }

        /// <summary>
        /// Invariant culture, so "0.1" parses the same under any locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Two decimals with '.' separators, e.g. (0.1, 0.2, 0.3) becomes "0.10,0.20,0.30".
        /// </summary>
        internal static string Place(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "{0:F2},{1:F2},{2:F2}", v.x, v.y, v.z);

        static void Say(string name, object value)
        {
            // A null value would throw here.
            string text = value.ToString();
            if (!seen.TryGetValue(name, out string old) || old != text)
            {
                seen[name] = text;
                Console.WriteLine("> " + name + " " + text);
            }
        }
    }
}
