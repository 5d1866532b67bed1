/*
 * Abstract component base; each subclass must override GetWarnings to return its own sequence of
 * warnings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class OVRDiscomfortWarningSource : MonoBehaviour
{
    public abstract IEnumerable<OVRDiscomfortWarning.DiscomfortWarning> GetWarnings();
}
