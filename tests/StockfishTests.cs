using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Debian's Stockfish placed as the streaming asset the Android game ships (the README's setup);
    // the scene's InstallStockfish copies it to ChessEngineUCI.StockfishPath at start.
    public class StockfishTests : IDisposable
    {
        const string Debian = "/usr/games/stockfish";
        const int BundledSize = 587616; // InstallStockfish's expected size: the bundled build's
        const UnixFileMode Mode0744 = UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute
            | UnixFileMode.GroupRead | UnixFileMode.OtherRead;

        readonly TextWriter console = Console.Out;
        readonly StringWriter log = new StringWriter();
        ChessEngineUCI engine;
        string data;

        public StockfishTests()
        {
            Console.SetOut(log);
        }

        // Every engine process a test started is closed, and its copies of the engine removed.
        public void Dispose()
        {
            if (engine != null)
            {
                engine.Close();
            }
            Console.SetOut(console);
            Directory.Delete(data, true);
        }

        // Read under the console's lock: the engine's output thread writes to it.
        string Log()
        {
            lock (Console.Out)
            {
                return log.ToString();
            }
        }

        static string StockfishPath => ChessEngineUCI.StockfishPath;

        string DataWithEngineAsset()
        {
            data = Scene.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(data, "StreamingAssets"));
            File.Copy(Debian, Path.Combine(data, "StreamingAssets", "stockfish-6-arm"));
            return data;
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        // The engine component beside the given one, as the Android scene would carry it.
        ChessEngineUCI AddEngine(GameObject go)
        {
            engine = go.AddComponent<ChessEngineUCI>();
            return engine;
        }

        // Frames go on (at real time) while the engine process answers.
        static void Until(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
                Player.Frame(0.05f);
                Thread.Sleep(5);
            }
        }

        string Reply()
        {
            string move = null;
            Until(() => engine.GetMove(out move));
            return move;
        }

        // True when the moves ("e2e4", ...) are legal one after the other from the starting
        // position, by the game's own rules.
        static bool Legal(params string[] moves)
        {
            cgBoard board = new cgBoard(null);
            foreach (string m in moves)
            {
                cgSimpleMove move = board.findLegalMoves(board.whiteTurnToMove)
                    .FirstOrDefault(x => x.from == Sq(m, 0) && x.to == Sq(m, 2) && board.verifyLegality(x));
                if (move == null)
                {
                    return false;
                }
                board.move(move);
            }
            return true;
        }

        static int Sq(string move, int at) => (8 - (move[at + 1] - '0')) * 8 + (move[at] - 'a');

        static void AssertInstalledCopy()
        {
            Assert.True(File.ReadAllBytes(Debian).AsSpan().SequenceEqual(File.ReadAllBytes(StockfishPath)));
            Assert.Equal(Mode0744, File.GetUnixFileMode(StockfishPath));
        }

        // The scene's install (fast copy) gives a byte-identical, executable (chmod 0744) engine;
        // the size check expects the bundled build, so it reports failure to the callback and log.
        [Fact]
        public void InstallCopiesTheAssetBothWaysRunsChmodAndChecksTheSize()
        {
            Scene.Start(DataWithEngineAsset());
            InstallStockfish install = Scene.Find<InstallStockfish>();

            AssertInstalledCopy();
            Assert.False(install.IsStockfishReady());
            Assert.Contains("InstallStockfish: Stockfish installation failed.", Log());

            // The low-memory copy stops at its 10 MB hard stop (in whole 16 KB reads): Debian's
            // build is larger than that, the bundled one is not.
            File.Delete(StockfishPath);
            SetField(install, "UseLowMemoryCopy", true);
            bool? result = null;
            install.Install(ok => result = ok);
            Until(() => result != null);
            Assert.False(result);
            byte[] copy = File.ReadAllBytes(StockfishPath);
            Assert.Equal(611 * 16384, copy.Length);
            Assert.True(File.ReadAllBytes(Debian).AsSpan(0, copy.Length).SequenceEqual(copy));
            Assert.Equal(Mode0744, File.GetUnixFileMode(StockfishPath));
        }

        // A file of the expected size at the engine path counts as installed: no copy, ready.
        // AlwaysCopy copies anyway.
        [Fact]
        public void InstallSkipsTheCopyWhenAFileOfTheExpectedSizeIsThereUnlessAlwaysCopy()
        {
            Scene.Build(DataWithEngineAsset());
            File.WriteAllBytes(StockfishPath, new byte[BundledSize]);
            Player.Load();
            Scene.Run(0.5f);
            InstallStockfish install = Scene.Find<InstallStockfish>();

            Assert.True(install.IsStockfishReady());
            Assert.Equal(BundledSize, new FileInfo(StockfishPath).Length);
            Assert.Contains("InstallStockfish: Stockfish already installed.", Log());

            SetField(install, "AlwaysCopy", true);
            bool? result = null;
            install.Install(ok => result = ok);
            Until(() => result != null);
            Assert.False(result);
            AssertInstalledCopy();
        }

        // uci/isready handshake, a legal reply, taking back the reply (black to move again), a
        // reset to the starting position, and Close ending the engine process.
        [Fact]
        public void EngineAnswersLegalMovesTakesBackResetsAndCloses()
        {
            Scene.Start(DataWithEngineAsset());
            AddEngine(new GameObject("Stockfish"));
            engine.Initialize();
            Process process = Process.GetProcessById(((Process)typeof(ChessEngineUCI).GetField("EngineProc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine)).Id);
            Until(() => engine.IsReady());

            engine.Request("e2e4");
            Assert.True(Legal("e2e4", Reply()));
            engine.TakeBackMoves(1);
            engine.Request();
            Assert.True(Legal("e2e4", Reply()));

            // Black to move in the move list; after the reset, white to move from the start.
            engine.TakeBackMoves(1);
            engine.Reset();
            Until(() => engine.IsReady());
            engine.Request(5, 1);
            Assert.True(Legal(Reply()));

            engine.Close();
            Assert.True(process.WaitForExit(5000));
        }

        // Activate starts the engine beside it and pushes the chosen level's options; Move sends
        // the user's move and the engine searches its reply with them (8 principal variations).
        [Fact]
        public void StockfishAIPushesTheLevelsOptionsAndRequestsTheReplyToTheUsersMove()
        {
            Scene.Start(DataWithEngineAsset());
            GameObject go = new GameObject("StockfishAI");
            AddEngine(go).logOutput = true;
            StockfishAI ai = go.AddComponent<StockfishAI>();
            ai.Initialize();
            ai.SetDifficulty(12f);
            Assert.Equal(20, ai.skillLevel);
            ai.SetDifficulty(4.9f);
            Assert.Equal((4, 20, 8, 2, 10), (ai.skillLevel, ai.randomPercent, ai.multiPV, ai.searchDepth, ai.searchTime));

            ai.Activate();
            Until(() => engine.IsReady());
            Assert.Contains("Stockfish in >> setoption name multiPV value 8", Log());
            Assert.Contains("Stockfish in >> setoption name Skill Level value 4", Log());

            ai.Move("e2e4");
            Assert.True(Legal("e2e4", Reply()));
            Assert.Contains(" multipv 8 ", Log());
        }
    }
}
