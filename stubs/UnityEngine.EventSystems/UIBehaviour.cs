// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the base of every UI component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        internal bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
