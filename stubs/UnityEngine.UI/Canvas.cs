// Stand-in for UnityEngine.Canvas (Unity engine): keeps its sort order and camera; no drawing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Camera m_WorldCamera;

        public int sortingOrder
        {
            internal get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }

        // Layout is not computed here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }
}
