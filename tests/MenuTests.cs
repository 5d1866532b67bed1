/*
 * Checks the example's menus and ambient behaviours in the running scene. Each test starts the
 * scene, acts through button presses, key input, headset focus, gaze or a real loopback socket,
 * and advances frames with Scene.Run before checking activity flags, component states or
 * transforms. The timed-popup test depends on its order: the listener must be running before the
 * invite is sent and must drop the connection afterwards, so the game sees the friend go away.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The menus' own behaviour: blade tabs, baseboard, F1, timed popups, headset focus, the AI
    // bot mask and the small per-frame behaviours of the example's objects.
    public class MenuTests
    {
        /// <summary>
        /// A control counts as usable only when both its collider and its Selectable are enabled.
        /// </summary>
        static bool Usable(GameObject control)
        {
            return control.GetComponent<Collider>().enabled && control.GetComponent<Selectable>().interactable;
        }

        // One blade at a time, its tab button disabled.
        [Fact]
        public void BladeTabsShowOneBladeAtATime()
        {
            Scene.Start();
            BladeMenuTabs tabs = Scene.Find<BladeMenuTabs>();
            // At start only the first blade is shown, and its own tab button cannot be used.
            Assert.Equal(new[] { true, false, false, false }, tabs.bladeMenus.Select(b => b.gameObject.activeSelf));
            Assert.False(Usable(tabs.tabButtons[0]));
            Assert.True(Usable(tabs.tabButtons[1]));

            Scene.Press(tabs.tabButtons[1]);
            Assert.Equal(new[] { false, true, false, false }, tabs.bladeMenus.Select(b => b.gameObject.activeSelf));
            Assert.True(Usable(tabs.tabButtons[0]));
            Assert.False(Usable(tabs.tabButtons[1]));
        }

        [Fact]
        public void BaseboardMenuButtonHidesOtherWindowsAndShowsThemAgain()
        {
            Scene.Start();
            BladeMenuBaseboard baseboard = Scene.Find<BladeMenuBaseboard>();
            BladeMenuTabs tabs = Scene.Find<BladeMenuTabs>();

            // The first press hides the tabs and the shown blade, while the baseboard stays. The
            // second press brings back the tabs with the blade that was showing, not the others.
            Scene.Press(baseboard.menuButtonObject);
            Assert.False(tabs.gameObject.activeSelf);
            Assert.False(tabs.bladeMenus[0].gameObject.activeSelf);
            Assert.True(baseboard.gameObject.activeInHierarchy);

            Scene.Press(baseboard.menuButtonObject);
            Assert.True(tabs.gameObject.activeSelf);
            Assert.True(tabs.bladeMenus[0].gameObject.activeSelf);
            Assert.False(tabs.bladeMenus[1].gameObject.activeSelf);
        }

        [Fact]
        public void F1HidesAndShowsTheGameUI()
        {
            Scene.Start();
            GameUI[] ui = Object.FindObjectsOfType<GameUI>();
            Assert.NotEmpty(ui);

            Input.PressKey(KeyCode.F1);
            // Frames must run after the key press for the toggle to take effect.
            Scene.Run(0.1f);
            Assert.All(ui, u => Assert.False(u.gameObject.activeSelf));

            Input.PressKey(KeyCode.F1);
            Scene.Run(0.1f);
            Assert.All(ui, u => Assert.True(u.gameObject.activeSelf));
        }

        [Fact]
        public void HeadsetOffDisablesEveryCanvasAndOnAgainEnablesThoseItDisabled()
        {
            Scene.Start();
            Canvas[] canvases = Object.FindObjectsOfType<Canvas>();
            // A canvas already off stays off.
            canvases[0].enabled = false;

            OVRManager.SetVrFocus(false);
            Scene.Run(0.1f);
            Assert.All(canvases, c => Assert.False(c.enabled));

            OVRManager.SetVrFocus(true);
            Scene.Run(0.1f);
            Assert.False(canvases[0].enabled);
            // Only canvases[0], turned off before focus was lost, stays off.
            Assert.All(canvases.Skip(1), c => Assert.True(c.enabled));
        }

        // The bot shows for a single-player game, mirrors the head across the table, and hides
        // when the game is stopped.
        [Fact]
        public void AIBotMaskFollowsTheCameraMirroredDuringSinglePlayer()
        {
            Scene.Start();
            AvatarManager avatars = Scene.Find<AvatarManager>();
            BladeMenuMTChess chess = Scene.Find<BladeMenuMTChess>();
            Assert.False(avatars.AiBot.activeSelf);

            Scene.Press(chess.startSingleplayerButtonObject);
            Assert.True(avatars.AiBot.activeSelf);
            Transform head = Camera.main.transform;
            // Moving the camera's parent moves the head in world space. The bot's local position
            // must then match its x and y and mirror its z, to three decimal places.
            head.parent.position += new Vector3(0.3f, 0.1f, 0f);
            Scene.Run(0.1f);
            Vector3 bot = avatars.AiBot.transform.localPosition;
            Assert.Equal(head.position.x, bot.x, 3);
            Assert.Equal(head.position.y, bot.y, 3);
            Assert.Equal(-head.position.z, bot.z, 3);

            Scene.Press(chess.resignButtonObject); // the scene's StopGameButton
            Assert.False(avatars.AiBot.activeSelf);
        }

        // The disconnect popup is shown for popUpTime (3 s) and then hides itself. Friend B's
        // program is played by a bare listener on B's port: online while it listens, and the link
        // is closed when it drops the connection after the invite.
        [Fact]
        public void TimedPopupHidesAfterItsLifetime()
        {
            // The listener starts before the scene, so the friend in slot 1 is online when the
            // invite is sent.
            TcpListener friend = new TcpListener(IPAddress.Loopback, 47302);
            friend.Start();
            BladeMenuSocial social;
            try
            {
                Scene.Start();
                Scene.Press(Scene.Find<BladeMenuTabs>().tabButtons[2]);
                social = Scene.Find<BladeMenuSocial>();
                Scene.Press(social.slot1Object.GetComponentInChildren<Button>().gameObject);
                Assert.True(social.requestPopup.gameObject.activeSelf);
            }
            finally
            {
                // The finally block runs even if an assertion fails. Pending connections are
                // accepted and closed at once, and the listener stops, so the game loses the link.
                while (friend.Pending())
                {
                    friend.AcceptTcpClient().Close();
                }
                friend.Stop();
            }
            GameObject popup = social.disconnectPopup.gameObject;
            // The wait uses wall-clock time because the disconnect is noticed over the network. It
            // gives the game up to 3 s, running scene frames meanwhile.
            Stopwatch wait = Stopwatch.StartNew();
            while (!popup.activeSelf && wait.ElapsedMilliseconds < 3000)
            {
                Scene.Run(0.05f);
            }
            Assert.True(popup.activeSelf);
            // Still shown after 2.5 s, and hidden after 3.5 s.
            Scene.Run(2.5f);
            Assert.True(popup.activeSelf);
            Scene.Run(1f);
            Assert.False(popup.activeSelf);
        }

        // Each small behaviour changes what it drives as frames run.
        [Fact]
        public void SmallBehavioursRunEachFrame()
        {
            Scene.Start();
            Material clouds = GameObject.Find("ScrollingClouds").GetComponent<Renderer>().material;
            Transform lantern = GameObject.Find("FloatingLanterns").transform.GetChild(0);
            Transform planet = GameObject.Find("OrbitingPlanets").transform.GetChild(0);
            Text fps = Scene.Find<VRStandardAssets.Utils.VRFPSCounter>().GetComponent<Text>();
            GameObject helper = Scene.Find<HelperPanelUI>().gameObject;
            Vector2 offset = clouds.mainTextureOffset;
            Vector3 lanternAt = lantern.localPosition, planetAt = planet.position;
            string fpsText = fps.text;

            // One second of frames must scroll the clouds, with the bump map moving in step, raise
            // the lantern, move the planet and change the FPS text, while the helper panel is
            // still shown.
            Scene.Run(1f);
            Assert.True(clouds.mainTextureOffset.x > offset.x);
            Assert.Equal(clouds.mainTextureOffset, clouds.GetTextureOffset("_BumpMap"));
            Assert.True(lantern.localPosition.y > lanternAt.y);
            Assert.True(Vector3.Distance(planet.position, planetAt) > 0.01f);
            Assert.NotEqual(fpsText, fps.text);
            Assert.EndsWith(" fps", fps.text);
            Assert.True(helper.activeSelf);

            // Gazing at a tab button pops it out and shows its tooltip; looking away undoes both.
            BladeMenuTabs tabs = Scene.Find<BladeMenuTabs>();
            Transform tab = tabs.tabButtons[1].transform;
            GameObject tip = tabs.tabButtons[1].GetComponent<VRGazeTargetUI>().toolTip;
            Vector3 rest = tab.localPosition;
            Assert.False(tip.activeSelf);
            Scene.Gaze(tab.position, 0.5f);
            // The tab pops out when its local z falls. Turning the camera upward moves the gaze
            // off it.
            Assert.True(tab.localPosition.z < rest.z);
            Assert.True(tip.activeSelf);
            Camera.main.transform.LookAt(Camera.main.transform.position + Vector3.up);
            Scene.Run(0.5f);
            Assert.Equal(rest, tab.localPosition);
            Assert.False(tip.activeSelf);

            // With this run, about ten seconds of scene time have passed since the start, and by
            // then the helper panel has hidden itself.
            Scene.Run(8f);
            Assert.False(helper.activeSelf);
        }
    }
}
