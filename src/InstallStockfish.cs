using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Copies the bundled Stockfish binary to ChessEngineUCI.StockfishPath and marks it executable.
/// </summary>
public class InstallStockfish : Installer
{
	private string stockfishPath = string.Empty;
    private static string stockfishName = "stockfish-6-arm";
    /// <summary>
    /// Expected byte length of the installed binary; any other size counts as not installed and
    /// triggers a fresh copy.
    /// </summary>
    private const int stockfishSize = 587616;
	
	[SerializeField]
	bool RunSelfAtStart;
	[SerializeField]
	bool UseLowMemoryCopy;
	[SerializeField]
	bool AlwaysCopy;
	
	private bool installComplete;
	
	void Start()
	{
		if( RunSelfAtStart )
		{
			InstallComplete callback = new InstallComplete(InstallCompleteDelegate);
			Install( callback );
		}
	}
	
	/// <summary>
	/// The path is read here rather than at field setup so StockfishInstalled checks the current
	/// engine path. With AlwaysCopy set, the copy runs even when a matching file exists.
	/// </summary>
	public override void Install( InstallComplete completionCallback )
	{
		stockfishPath = ChessEngineUCI.StockfishPath;

        if ( StockfishInstalled() && !AlwaysCopy )
		{
			UnityEngine.Debug.Log( "InstallStockfish: Stockfish already installed." );
			if( completionCallback != null )
			{
				completionCallback( true );
			}
		}
		else
		{
			StartCoroutine( InstallStockfishAsync( completionCallback ) );
		}
	}
	
	/// <summary>
	/// Only set when this component started the install itself through RunSelfAtStart; installs
	/// started from elsewhere report to their own callback.
	/// </summary>
	public bool IsStockfishReady()
	{
		return installComplete;
	}
	
	/// <summary>
	/// Both existence and exact size must match, so a truncated earlier copy is redone.
	/// </summary>
	bool StockfishInstalled()
	{
		return File.Exists( stockfishPath ) && new FileInfo( stockfishPath ).Length == stockfishSize;
	}
	
	private void InstallCompleteDelegate( bool success )
	{
		installComplete = success;
	}
	
	/// <summary>
	/// The file is copied first, then made executable, and only then checked; the callback gets
	/// false if the size check fails.
	/// </summary>
	IEnumerator InstallStockfishAsync( InstallComplete completionCallback )
	{
		if( UseLowMemoryCopy )
		{	
			// Streams 16 KB at a time from the Android asset manager, yielding at least every 5 ms
			// so frames keep rendering.
			yield return StartCoroutine( LowMemoryCopy( stockfishName, stockfishPath, 1024 * 16, 5 ) );
		}
		else
		{
			// Reads the whole file into memory via the streaming assets URL, which on Android
			// lives inside the package.
			yield return StartCoroutine( FastCopy( Path.Combine( Application.streamingAssetsPath, stockfishName ), stockfishPath ) );
		}

        Process ChModProc = new Process();
        ChModProc.StartInfo.FileName = "chmod";
        // 0744 gives the owner execute permission, which the engine process needs in order to
        // start.
        ChModProc.StartInfo.Arguments = "0744 \"" + stockfishPath + "\"";
        ChModProc.StartInfo.UseShellExecute = true;
        ChModProc.StartInfo.CreateNoWindow = true;

        UnityEngine.Debug.Log("Configured chmod process");
        ChModProc.Start();
        UnityEngine.Debug.Log("Started chmod process. Waiting for completion");
        // Blocks the main thread until chmod exits, so the size check after it sees the final
        // file.
        ChModProc.WaitForExit();
        UnityEngine.Debug.Log("chmod process completed");
        ChModProc.Dispose();

        if ( StockfishInstalled() )
		{
            if ( completionCallback != null )
			{
				completionCallback( true );
			}
			UnityEngine.Debug.Log( "InstallStockfish: Stockfish successfully installed." );
		}
		else
		{	
			if( completionCallback != null )
			{
				completionCallback( false );
			}
			UnityEngine.Debug.Log( "InstallStockfish: Stockfish installation failed." );
		}
	}
	
	IEnumerator FastCopy( string PathIn, string PathOut )
	{
		// Loads the entire asset into memory at once; the bytes are written only after the
		// download finishes.
		WWW www = new WWW( PathIn );
		yield return( www );
		
		File.WriteAllBytes( PathOut, www.bytes );
	}
	
	/// <summary>
	/// minMsPerYield is the time budget per frame before yielding, despite the name.
	/// </summary>
	IEnumerator LowMemoryCopy( string AssetPathIn, string PathOut, int bufferSize, long minMsPerYield )
	{
		System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
		stopwatch.Start();
		
        // Crack open Android file APIs
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject assetManager = currentActivity.Call<AndroidJavaObject>("getAssets");
		AndroidJavaObject inputStream = assetManager.Call<AndroidJavaObject>("open", new object[] { AssetPathIn });
		AndroidJavaObject outFile = new AndroidJavaObject("java.io.File", PathOut);
		AndroidJavaObject outputStream = new AndroidJavaObject("java.io.FileOutputStream", outFile);
		
		// get IDs one time up front: avoids further lookups, plus these types only have *one* read() and
		// one write() method each, so no need to send type signature for the call
		System.IntPtr bufferedReadMethod = AndroidJNI.GetMethodID(inputStream.GetRawClass(), "read", "([B)I");
		System.IntPtr writeMethod = AndroidJNI.GetMethodID(outputStream.GetRawClass(), "write", "([B)V");
		System.IntPtr writeLimitedMethod = AndroidJNI.GetMethodID(outputStream.GetRawClass(), "write", "([BII)V");

        // big complicated dance: need to create a global reference (=pointer: =do not garbage collect)
        // for the thing that is being pointed to (the Java byte array, AKA buffer); we create a "local" first
        // which makes it possible to turn it into a global; plus we need both this thing proper (a jbuffer),
        // and an array describing it (javaArgs): 
        System.IntPtr localBuffer = AndroidJNI.NewByteArray(bufferSize);
		System.IntPtr javaBuffer = AndroidJNI.NewGlobalRef(localBuffer);
		jvalue[] javaArgs = new jvalue[] { new jvalue() { l = javaBuffer } };
	    
		// jvalue struct supports an evil trick(!!!): because C# can't do overloaded methods in the same sense
		// as Java, but because in the end type conversion happens sort of the way it does in C, you can
		// simply store other kinds of parameter (besides objects!) in an array (= a pointer to a struct)
		// describing the parameters! This is what we are doing now, cobbling together an "overload" that
		// can call both write(buffer, offset, length) and write(buffer): the definition of jvalue
		// remains what was above, since it is a "union" type, where only one of the storage options is active
		// at any given time. So here we must set the integer type i:
	    jvalue[] javaLimitedArgs = new jvalue[] {
            new jvalue() { l = javaBuffer },
            new jvalue() { i = 0 },         // offset
            new jvalue()                    // length set dynamically
        };
		
		yield return( null );

        int inResult = 1;
	    int total = 0;
        // 10000000 bytes is a hard stop, so a stream that never ends cannot loop forever.
        while (inResult > 0 && total < 10000000)
        {
            // analyze how long we've spent so far; if we have exceeded
            // our timeslice, resume next frame
            if (stopwatch.ElapsedMilliseconds >= minMsPerYield)
            {
                yield return null;
                stopwatch.Reset();
                stopwatch.Start();
            }
            // ...get next buffer instantly; this is somewhat iffy
            inResult = AndroidJNI.CallIntMethod(inputStream.GetRawObject(), bufferedReadMethod, javaArgs);
			// Adds -1 on end of stream, but the loop ends right after, so total is not used again.
			total += inResult;
			
			// when we're done, there will not have been a full buffer, and we need a different buffer size
            if (inResult > 0)
            {
                // A full read uses the one-argument write; a partial read must pass its length, or
                // stale bytes from the last chunk would be written.
                if (inResult == bufferSize)
                {
                    AndroidJNI.CallVoidMethod(outputStream.GetRawObject(), writeMethod, javaArgs);
                }
                else
                {
					javaLimitedArgs[2].i = inResult;
                    AndroidJNI.CallVoidMethod(outputStream.GetRawObject(), writeLimitedMethod, javaLimitedArgs);
                }
            }
        }
			
        // cleanup
        AndroidJNI.DeleteGlobalRef(javaBuffer);

		// Both streams are closed before the Java wrappers are released, so the file is flushed
		// and the asset is let go.
		outputStream.Call("close");
		outputStream.Dispose();
		outFile.Dispose();
		inputStream.Call("close");
		inputStream.Dispose();
		assetManager.Dispose();
		currentActivity.Dispose();
		unityPlayer.Dispose();
	}
}
