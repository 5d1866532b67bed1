/*
 * Checks room loading, seats, music, pictures and the avatar modal within one process, starting
 * the scene afresh in each test through Scene. State that the game keeps private (Main's room
 * dictionary, the avatar index, the static bundle registry) is reached by reflection. Output
 * captures console text for log checks. Tests of saved settings start a second time with the same
 * data folder, so PlayerPrefs written by the first start are read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using Xunit;

namespace Tests
{
    // Rooms from bundles, seats, music, avatars and the main blade's own buttons.
    public class RoomTests
    {
        /// <summary>
        /// Seat changes move the camera's parent, not the camera itself.
        /// </summary>
        static Transform Rig
        {
            get { return Camera.main.transform.parent; }
        }

        static GameRoom Room(string token)
        {
            FieldInfo rooms = typeof(Main).GetField("roomDictionary", BindingFlags.Instance | BindingFlags.NonPublic);
            // Throws KeyNotFoundException when no room with that token has been loaded.
            return ((Dictionary<string, GameRoom>)rooms.GetValue(Scene.Find<Main>()))[token];
        }

        static int CurrentAvatar()
        {
            FieldInfo index = typeof(AvatarManager).GetField("currentAvatarIndex", BindingFlags.Instance | BindingFlags.NonPublic);
            return (int)index.GetValue(Scene.Find<AvatarManager>());
        }

        static Transform Locator(GameRoom room, string token)
        {
            // Searches inactive children too and takes the first locator with the token. No match
            // throws when .transform is read.
            return Array.Find(room.gameObject.GetComponentsInChildren<UserTeleportLocation>(true), l => l.Token == token).transform;
        }

        // Starts the scene, waits for the bundles and shows the main blade.
        static BladeMenuMain StartOnMainBlade(string dataFolder = null)
        {
            Scene.Start(dataFolder);
            // One second of frames lets the bundles finish loading; tab 1 is the main blade.
            Scene.Run(1f);
            Scene.Press(Scene.Find<BladeMenuTabs>().tabButtons[1]);
            return Scene.Find<BladeMenuMain>();
        }

        static void AssertAt(Transform locator)
        {
            // The rig must stand within 1e-4 units of the locator. The message names the locator
            // and the rig position.
            Assert.True(Vector3.Distance(locator.position, Rig.position) < 1e-4f, locator.name + " vs " + Rig.position);
        }

        // The menu rig turns away from the player, so its front faces them.
        static void AssertMenusFacePlayer()
        {
            Transform menus = Scene.Find<ChessGUI>().transform.parent;
            // Only the horizontal direction counts: y is dropped so a height difference between
            // menus and rig doesn't tilt the check.
            Vector3 away = menus.position - Rig.position;
            away.y = 0f;
            // A dot product above 0.9998 allows about 1.15 degrees between the menus' forward and
            // the direction away from the player.
            Assert.True(Vector3.Dot(menus.forward, away.normalized) > 0.9998f);
        }

        static string Output(Action run)
        {
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            // The writer is always restored in finally, even if run throws, so later tests keep
            // the real console.
            Console.SetOut(captured);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(console);
            }
            return captured.ToString();
        }

        [Fact]
        public void StartLoadsTheBundledRoomsAndPlacesThePlayerInTheStudyRoom()
        {
            Scene.Build();
            // The rig is moved to the origin between Build and Load, so the check below sees where
            // loading itself puts the player.
            Rig.position = Vector3.zero;
            Player.Load();
            Scene.Run(1f);

            GameRoom study = Scene.Find<GameRoom>();
            Assert.Equal("studyroom", study.Token);
            Assert.Equal(new Vector3(4f, 0f, 4f), study.transform.position);
            AssertAt(Locator(study, "defaultlevel"));
            // Just after the start the camera is still fading; two seconds later its alpha has
            // reached 0.
            Assert.True(Camera.main.GetComponent<VRCameraFade>().IsFading);
            Assert.Equal("Skybox_Mountain", Camera.main.GetComponent<Skybox>().material.name);
            // The large table in the lounge is inactive and is placed relative to the lounge.
            MagicTable rpgTable = Array.Find(Room("starshiplounge").gameObject.GetComponentsInChildren<MagicTable>(true), t => t.IsLargeTable());
            Assert.False(rpgTable.gameObject.activeSelf);
            // The RPG table stands at its spot in the lounge, not at that point of the world.
            Assert.True(Vector3.Distance(rpgTable.transform.position, Room("starshiplounge").transform.position + new Vector3(-0.1f, 0f, 0.625f)) < 1e-4f);
            Scene.Run(2f);
            Assert.Equal(0f, Camera.main.GetComponent<VRCameraFade>().FadeAlpha);
        }

        [Fact]
        public void MissingStudyRoomBundleIsReportedAndTheReferenceRoomIsUsed()
        {
            // The study room's bundle file is missing: its path is taken out of the bundle registry.
            Scene.Build();
            // Removing the study room's path from AssetBundle's private static registry makes that
            // bundle fail to load.
            FieldInfo registry = typeof(AssetBundle).GetField("registry", BindingFlags.Static | BindingFlags.NonPublic);
            ((Dictionary<string, UnityEngine.Object[]>)registry.GetValue(null)).Remove(Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "Android/studyroom")));
            string log = Output(() =>
            {
                Player.Load();
                Scene.Run(1.5f);
            });

            // The failure is logged without any exception text, and the reference room takes its
            // place at the same position, with the player at its default locator.
            Assert.Contains("Could not set current room to studyroom", log);
            // Its background still loads, with no room to go in.
            Assert.DoesNotContain("Exception", log);
            GameRoom room = Scene.Find<GameRoom>();
            Assert.Equal("referenceroom", room.Token);
            Assert.Equal(new Vector3(4f, 0f, 4f), room.transform.position);
            AssertAt(Locator(room, "defaultlevel"));
        }

        [Fact]
        public void StartChessAndStartAttractModeSwitchTheActiveGame()
        {
            Scene.Start();
            Main main = Scene.Find<Main>();
            GameObject chess = Scene.Find<ChessGame>().gameObject;
            GameObject attract = GameObject.Find("attractmode");
            Assert.Null(attract);

            // The attract-mode object exists only after StartAttractMode. Switching back to chess
            // hides it rather than removing it.
            main.StartAttractMode();
            Assert.False(chess.activeSelf);
            attract = GameObject.Find("attractmode");
            Assert.NotNull(attract);

            main.StartChess();
            Assert.True(chess.activeSelf);
            Assert.False(attract.activeSelf);
        }

        [Fact]
        public void RoomButtonTogglesRoomsMovesThePlayerAndIsRestoredNextStart()
        {
            // The same folder is used for the second start, so the saved room is read back.
            string data = Scene.NewDataFolder();
            BladeMenuMain blade = StartOnMainBlade(data);
            GameRoom study = Scene.Find<GameRoom>();

            Scene.Press(blade.environmentButtonObject);
            GameRoom lounge = Scene.Find<GameRoom>();
            Assert.Equal("starshiplounge", lounge.Token);
            Assert.False(study.gameObject.activeSelf);
            AssertAt(Locator(lounge, "defaultlevel"));
            Assert.Equal("starshiplounge", PlayerPrefs.GetString("Platform_Setting_Room"));

            Scene.Start(data);
            Scene.Run(1f);
            Assert.Equal("starshiplounge", Scene.Find<GameRoom>().Token);

            // A second press switches back to the study room.
            Scene.Press(Scene.Find<BladeMenuTabs>().tabButtons[1]);
            Scene.Press(Scene.Find<BladeMenuMain>().environmentButtonObject);
            Assert.Equal("studyroom", Scene.Find<GameRoom>().Token);
        }

        [Fact]
        public void SeatAndViewHeightButtonsMoveThePlayerAndTheMenusFaceThem()
        {
            BladeMenuMain blade = StartOnMainBlade();
            GameRoom study = Scene.Find<GameRoom>();

            // North level, then north lower after the height button. Further seat presses each
            // land on a level locator, in the order west, east, default.
            Scene.Press(blade.seatSelectionButtonObject);
            AssertAt(Locator(study, "northlevel"));
            AssertMenusFacePlayer();

            Scene.Press(blade.seatHeightButtonObject);
            AssertAt(Locator(study, "northlower"));
            AssertMenusFacePlayer();

            foreach (string seat in new[] { "west", "east", "default" })
            {
                Scene.Press(blade.seatSelectionButtonObject);
                AssertAt(Locator(study, seat + "level"));
            }
        }

        [Fact]
        public void PictureButtonSavesThePictureSet()
        {
            BladeMenuMain blade = StartOnMainBlade();
            // The key is absent in a fresh data folder until the picture button is pressed.
            Assert.False(PlayerPrefs.HasKey("Platform_Setting_RoomArtIndex"));

            Scene.Press(blade.picutreButtonObject);

            Assert.True(PlayerPrefs.HasKey("Platform_Setting_RoomArtIndex"));
            Assert.Equal(Scene.Find<GameRoom>().DisplayNextPictureSet(), PlayerPrefs.GetInt("Platform_Setting_RoomArtIndex"));
        }

        [Fact]
        public void MusicButtonsPauseAndResumeAndAreRestoredNextStart()
        {
            string data = Scene.NewDataFolder();
            BladeMenuMain blade = StartOnMainBlade(data);
            AudioSource music = Scene.Find<MusicPlayer>().GetComponent<AudioSource>();
            // Music plays after a fresh start, with only its pause button shown.
            Assert.True(music.isPlaying);
            Assert.False(blade.musicPlayButtonObject.activeSelf);

            Scene.Press(blade.musicPauseButtonObject);
            Assert.False(music.isPlaying);
            Assert.True(blade.musicPlayButtonObject.activeSelf);
            Assert.False(blade.musicPauseButtonObject.activeSelf);

            // Restarting with the same folder restores the paused state and shows the play button.
            blade = StartOnMainBlade(data);
            music = Scene.Find<MusicPlayer>().GetComponent<AudioSource>();
            Assert.False(music.isPlaying);
            Assert.True(blade.musicPlayButtonObject.activeSelf);

            Scene.Press(blade.musicPlayButtonObject);
            Assert.True(music.isPlaying);
            Assert.True(blade.musicPauseButtonObject.activeSelf);
            // Pressing play also saves 1 under the music setting.
            Assert.Equal(1, PlayerPrefs.GetInt("Platform_Setting_MusicPlaying"));
        }

        [Fact]
        public void AvatarModalCyclesMasksConfirmSavesAndCancelLeavesIt()
        {
            BladeMenuMain blade = StartOnMainBlade();
            ModalWindowAvatarSelection modal = (ModalWindowAvatarSelection)blade.avatarWindow;
            Button seat = blade.seatSelectionButtonObject.GetComponent<Button>();
            // Searches only active buttons of the modal.
            GameObject Control(string name) => Array.Find(modal.GetComponentsInChildren<Button>(), b => b.name == name).gameObject;

            Scene.Press(blade.avatarButtonObject);
            Assert.True(modal.gameObject.activeSelf);
            Assert.Contains(modal.GetComponentsInChildren<MeshRenderer>(), r => r.name == "Face(Clone)" && r.transform.parent.name == "Mask");
            // While the modal is open, the blade's seat button is disabled; confirming or
            // cancelling enables it again.
            Assert.False(seat.interactable);
            Assert.True(Control("NextButton").GetComponent<Button>().interactable);

            // Two steps back and one forward, a net step back, then confirm: this saves and
            // applies index 3.
            Scene.Press(Control("PreviousButton"));
            Scene.Press(Control("PreviousButton"));
            Scene.Press(Control("NextButton"));
            Scene.Press(Control("ConfirmButton"));
            Assert.False(modal.gameObject.activeSelf);
            Assert.Equal(3, PlayerPrefs.GetInt("Platform_Setting_AvatarIndex"));
            Assert.Equal(3, CurrentAvatar());
            Assert.True(seat.interactable);

            Scene.Press(blade.avatarButtonObject);
            // Cancelling after a step forward keeps the saved and current index at 3.
            Scene.Press(Control("NextButton"));
            Scene.Press(Control("CancelButton"));
            Assert.False(modal.gameObject.activeSelf);
            Assert.Equal(3, PlayerPrefs.GetInt("Platform_Setting_AvatarIndex"));
            Assert.Equal(3, CurrentAvatar());
            Assert.True(seat.interactable);
        }
    }
}
