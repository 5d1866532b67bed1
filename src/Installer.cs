using UnityEngine;

/// <summary>
/// Base class for Installers.
/// </summary>
public class Installer : MonoBehaviour
{
    /// <summary>
    /// Callback for install completion.
    /// </summary>
    public delegate void InstallComplete(bool success);

    /// <summary>
    /// Runs the install and reports the result to the completion callback.
    /// </summary>
    /// <param name="completionCallback">Completion callback.</param>
	public virtual void Install(InstallComplete completionCallback)
    {
        // Base class always calls complete success.
        if (completionCallback != null)
        {
            // Success is reported synchronously, before Install returns, so callers must not rely
            // on setup done after calling Install; a null callback skips reporting.
            completionCallback(true);
        }
    }
}
