// Stand-in for the A* Pathfinding Project's AIPath and AIDestinationSetter: no path search, only a
// straight line toward the target at the AIPath's speed.
using UnityEngine;

namespace Pathfinding
{
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 2;
        internal Transform target;

        void Update()
        {
            if (target != null)
                transform.position = Vector2.MoveTowards(transform.position, target.position, maxSpeed * Time.deltaTime);
        }
    }

    /// <summary>Hands its target to the AIPath on the same object each frame.</summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        void Update() => GetComponent<AIPath>().target = target;
    }
}
