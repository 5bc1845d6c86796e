// Stand-in for UnityEngine.AI's NavMeshAgent: walks straight to its destination on the XZ plane; no nav mesh, no path finding.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120;
        public float stoppingDistance;
        public bool autoBraking = true;
        public bool isStopped;
        bool _hasDestination;
        Vector3 _destination;

        public bool SetDestination(Vector3 target) { _destination = target; _hasDestination = true; return true; }
        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }
        public void Move(Vector3 offset) { transform.position += offset; }

        void Update()
        {
            if (!_hasDestination || isStopped) return;
            Vector3 p = transform.position, to = new Vector3(_destination.x - p.x, 0, _destination.z - p.z);
            float dist = to.magnitude;
            if (dist <= stoppingDistance) return;
            transform.position = p + to * (Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance) / dist);
        }
    }
}
