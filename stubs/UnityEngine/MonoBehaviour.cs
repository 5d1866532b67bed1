// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines. Player finds and sends the
// Unity messages (Awake, Start, Update, ...) of every script by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield at once, as Unity does.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || !this)
                return null;
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Player.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in Player.coroutines.ToArray())
                if (coroutine.owner == this && coroutine.routine == routine)
                    coroutine.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.Stop();
        }
    }
}
