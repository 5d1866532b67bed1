using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// Runs the engine as a child process and speaks UCI over its redirected stdin and stdout.
/// MoveBuffer keeps the whole game as a "position startpos moves" command, so every request resends
/// the full move list.
/// </summary>
class ChessEngineUCI : ChessEngineInterface
{
    public static string StockfishPath
    {
        get
        {
            // Resolves the engine binary under the app's native library folder beside the Android
            // files directory; this only works in an Android player.
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject filesDir = activity.Call<AndroidJavaObject>("getFilesDir"))
            using (AndroidJavaObject appDir = filesDir.Call<AndroidJavaObject>("getParentFile")) {
                return Path.Combine(appDir.Call<String>("getAbsolutePath"), "lib/libstockfish.so");
            }
        }
    }

    public static string StockfishPathCustom
    {
        get
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject filesDir = activity.Call<AndroidJavaObject>("getFilesDir"))
            using (AndroidJavaObject appDir = filesDir.Call<AndroidJavaObject>("getParentFile")) {
                return Path.Combine(appDir.Call<String>("getAbsolutePath"), "lib/libstockfish.so");
            }
        }
    }

    public bool logOutput = false;
    public bool useCustomEngine = true;
    private string NewLines = string.Empty, LineBuffer = string.Empty, MoveBuffer = "position startpos moves ";

    enum UCIstate { Pre, Starting, Ready, Calculating };
    UCIstate myState = UCIstate.Pre;
    Process EngineProc;
    StreamWriter UCIStreamInput;

    /// <summary>
    /// 0 means free and 1 means taken. The output handler runs on a process reader thread, so
    /// NewLines is swapped only by the side that wins Interlocked.Exchange.
    /// </summary>
    int lockFlag = 0;

    public override void Initialize()
    {
        // Restarting closes the old process first so two engines never share the input stream.
        if (EngineProc != null)
        {
            Close();
            myState = UCIstate.Pre;
        }
        StartStockfishProcess();
    }

    void StartStockfishProcess()
    {
        EngineProc = new Process();
        EngineProc.StartInfo.FileName = useCustomEngine ? StockfishPathCustom : StockfishPath;
        EngineProc.StartInfo.UseShellExecute = false;
        EngineProc.StartInfo.CreateNoWindow = true;
        EngineProc.StartInfo.RedirectStandardInput = true;
        EngineProc.StartInfo.RedirectStandardOutput = true;
        EngineProc.OutputDataReceived += new DataReceivedEventHandler(UCIOutputHandler);
        EngineProc.Start();
        UCIStreamInput = EngineProc.StandardInput;
        // Asynchronous reading must start before the handshake so the "readyok" reply is caught by
        // UCIOutputHandler.
        EngineProc.BeginOutputReadLine();
        WriteLine(string.Empty); //empty line clears console
        WriteLine("uci");
        WriteLine("ucinewgame");
        WriteLine("isready");
    }


    //ゲームの初期化処理。クラス専用。
    public override void Reset()
    {
        WriteLine("ucinewgame");
        WriteLine("isready");
        MoveBuffer = "position startpos moves ";
        // Going back to Pre makes IsReady wait again for the "readyok" answering the isready sent
        // above.
        myState = UCIstate.Pre;
    }

    //エンジンが動作できる状態ならTrueを返す。クラス専用。
    public override bool IsReady()
    {
        if (myState != UCIstate.Pre)
        {
            return true;
        }

        string stockFishOutput = string.Empty;
        // Reading consumes the buffered output. If the lock is busy, this poll returns false and
        // the next poll sees the text.
        if (Interlocked.Exchange(ref lockFlag, 1) == 0)
        {
            stockFishOutput = NewLines;
            NewLines = string.Empty;
            Interlocked.Exchange(ref lockFlag, 0);
        }
        else
        { //skip output parsing while locked
            return false;
        }

        // Any buffered "readyok" counts, and lines read alongside it are discarded.
        if (stockFishOutput.IndexOf("readyok") >= 0)
        {
            myState = UCIstate.Ready;
            return true;
        }
        return false;
    }


    //エンジンが考え始める。クラス専用。
    public override void Request()
    {
        WriteLine(MoveBuffer);
        WriteLine("go movetime 5");
        myState = UCIstate.Calculating;
    }

    public override void Request(string AddMove)
    {
        MoveBuffer = MoveBuffer + " " + AddMove;
        WriteLine(MoveBuffer);
        WriteLine("go movetime 5");
        myState = UCIstate.Calculating;
    }

    public override void TakeBackMoves(int takeBackHalfMoveCount)
    {
        if (takeBackHalfMoveCount == 0)
        {
            return;
        }

        // Each pass moves index to the previous space; removing from there drops the last n moves.
        // For "... moves  e2e4 e7e5" with n = 1, the cut happens at the space before "e7e5".
        int index = MoveBuffer.Length - 1; // start index at last char

        // take off the last n moves
        for (int i = 0; i < takeBackHalfMoveCount; i++)
        {
            // get the second to last index of space char
            index = MoveBuffer.LastIndexOf(' ', index - 1);
        }

        // remove the number of last n moves
        MoveBuffer = MoveBuffer.Remove(index);
    }

    public override void Request(string AddMove, int time, int depth)
    {
        MoveBuffer = MoveBuffer + " " + AddMove;
        WriteLine(MoveBuffer);
        WriteLine("go depth " + depth + " movetime " + time);
        myState = UCIstate.Calculating;
    }

    public override void Request(int time, int depth)
    {
        WriteLine(MoveBuffer);
        WriteLine("go depth " + depth + " movetime " + time);
        myState = UCIstate.Calculating;
    }

    //エンジンの解答を受け取る。クラス専用。
    public override bool GetMove(out string NewMove)
    {
        NewMove = string.Empty;
        string stockFishOutput = string.Empty;

        if (Interlocked.Exchange(ref lockFlag, 1) == 0)
        {
            stockFishOutput = NewLines;
            NewLines = string.Empty;
            Interlocked.Exchange(ref lockFlag, 0);
        }
        else
        { //skip output parsing while locked
            return false;
        }

        int idx = stockFishOutput.IndexOf("bestmove");
        if (idx >= 0)
        {//標準出力から、最善手の文字列を取り出して、そこからUCI形式の手（"e2e4"とか）を取り出す。
            // "bestmove " is nine characters, so the four move characters follow it; the character
            // after them is checked for a queen promotion.
            NewMove = stockFishOutput.Substring(idx + 9, 4);
            string promote = (stockFishOutput[idx + 9 + 4] == 'q') ? "q" : string.Empty;
            // The engine's reply is appended so the next position command includes it.
            MoveBuffer = MoveBuffer + " " + NewMove + promote; //クラスに持ってる棋譜に足しておく。
            return true;
        }
        return false;
    }

    public override void SetOption(string optionName, int value)
    {
        WriteLine("setoption name " + optionName + " value " + value);
    }


    public override void Close()
    {
        UCIStreamInput.Close();
        EngineProc.Close();
    }

    void UCIOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
        if (outLine.Data != null && outLine.Data != string.Empty)
        { //バッファが空じゃなかったら。。
            if (Interlocked.Exchange(ref lockFlag, 1) == 0)
            {
                // Lines parked in LineBuffer while the lock was busy are flushed first, which
                // keeps output in arrival order.
                NewLines = NewLines + LineBuffer + outLine.Data + "\n";
                LineBuffer = string.Empty;
                LogConsole("Stockfish out >> " + outLine.Data);
                Interlocked.Exchange(ref lockFlag, 0);
            }
            else
            {
                // Written without the lock, so this buffer is touched only on the output thread.
                LineBuffer = LineBuffer + outLine.Data + "\n"; // skip output parsing while locked
                // The reader holds the lock only to take NewLines, so the parked line is flushed as
                // soon as it lets go; the engine's last line (bestmove, readyok) is not left behind.
                SpinWait.SpinUntil(() => Interlocked.Exchange(ref lockFlag, 1) == 0);
                NewLines = NewLines + LineBuffer;
                LineBuffer = string.Empty;
                Interlocked.Exchange(ref lockFlag, 0);
            }
        }
    }

    void WriteLine(string line)
    {
        LogConsole("Stockfish in >> " + line);
        UCIStreamInput.WriteLine(line);
    }

    void LogConsole(string line)
    {
        if (logOutput)
        {
            UnityEngine.Debug.Log(line);
        }
    }
}




/// <summary>
/// Last option values sent to the engine, used to send only the ones that change.
/// </summary>
class UCIState
{
    public int randomPercent = 0; //自コードで乱数を用いて最善手を指してくれない手を指してくれる実装によるランダム率。
    /// <summary>
    /// Starts at 20 while StockfishAI defaults to 0, so the first SendUCIStateChanges always sends
    /// Skill Level.
    /// </summary>
    public int skillLevel = 20; //UCI規格によるStockfishの強さ
    public int multiPV = 1; //候補手の数
}
