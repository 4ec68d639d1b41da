using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guard walking the NavMesh on the commander's orders. The commander's side checks whether it
/// sees the thief; the thief's side checks whether it has caught the thief.
/// </summary>
public class SecurityGuard : MonoBehaviour
{
    public bool SeeingPlayer = false;
    public bool isSelected = false;
    public bool patrolling = false;
    public List<NavMeshPath> patrolPaths = new List<NavMeshPath>();

    public float viewDistance = 15f;
    public float fieldOfView = 90f;
    public float catchDistance = 1.5f;
    public float arriveDistance = 0.5f;

    NavMeshAgent agent;
    List<Vector3> patrolPoints = new List<Vector3>();
    int currentPoint = 0;
    bool caughtThief = false;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    void Update()
    {
        // Sight is only checked on the commander's side, where MusicScript and GuardSymbol read
        // it.
        if (NetworkManager.isRTS)
        {
            SeeingPlayer = NetworkManager.Thief != null && CanSeePlayer(NetworkManager.Thief);
        }

        // Catching is checked on the thief's side, since ThiefGotCaught has to run on the thief's
        // own copy. The flag makes each guard call it only once.
        if (NetworkManager.isThief && !caughtThief && !PauseScript.gameOver
            && Vector3.Distance(transform.position, NetworkManager.Thief.transform.position) < catchDistance)
        {
            caughtThief = true;
            NetworkManager.Thief.GetComponent<FPSController>().ThiefGotCaught();
        }

        if (patrolling)
        {
            // Height is ignored, so a point picked on the floor counts as reached whatever the
            // height of the guard's pivot.
            Vector3 point = patrolPoints[currentPoint];
            if (Vector3.Distance(new Vector3(point.x, 0, point.z), new Vector3(transform.position.x, 0, transform.position.z)) < arriveDistance)
            {
                // After the last point the guard heads back to the first one.
                currentPoint = (currentPoint + 1) % patrolPoints.Count;
                agent.SetDestination(patrolPoints[currentPoint]);
            }
        }
    }

    /// <summary>
    /// Sends the guard to spot and drops any patrol route.
    /// </summary>
    public void GoTo(Vector3 spot)
    {
        patrolling = false;
        patrolPoints.Clear();
        patrolPaths.Clear();
        agent.SetDestination(spot);
    }

    /// <summary>
    /// Adds point to the end of the patrol route. The first point sets the guard walking; later
    /// ones are reached in turn.
    /// </summary>
    public void AddPatrolPoint(Vector3 point)
    {
        // Each path runs from the previous point, or from the guard for the first one. PathRenderer
        // draws these; the way back from the last point to the first is not stored.
        Vector3 from = patrolPoints.Count == 0 ? transform.position : patrolPoints[patrolPoints.Count - 1];
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(from, point, NavMesh.AllAreas, path);
        patrolPaths.Add(path);
        patrolPoints.Add(point);

        if (patrolPoints.Count == 1)
        {
            currentPoint = 0;
            agent.SetDestination(point);
        }
        patrolling = true;
    }

    /// <summary>
    /// Same rule as CameraGuard.CanSeePlayer, without the minimum distance: the thief must be
    /// within viewDistance and fieldOfView, and be the first thing the ray hits.
    /// </summary>
    bool CanSeePlayer(GameObject player)
    {
        RaycastHit hit;
        Vector3 dir = player.transform.position - transform.position;
        dir.Normalize();

        // fieldOfView is the whole cone, so 90 allows 45° either side of forward. Walls and other
        // guards in between block the ray.
        return Vector3.Distance(transform.position, player.transform.position) < viewDistance
            && Vector3.Angle(dir, transform.forward) < fieldOfView / 2
            && Physics.Raycast(transform.position, dir, out hit, viewDistance)
            && hit.transform.gameObject.tag == "FPSPlayer";
    }
}
