/*
 * Shows guard routes: Update draws Debug lines for each guard's patrol paths while it patrols, or
 * its current NavMeshAgent path otherwise, and OnPostRender draws the same routes with GL lines in
 * the game view. Guards tagged Guard are collected once in Start, so guards created later are not
 * drawn. The GL pass draws patrol routes in green and other paths in white, laying each segment
 * flat at its higher end's height with a vertical connector.
 */
using UnityEngine;

public class PathRenderer : MonoBehaviour {
    int amountGuards;
    GameObject[] guards;
    public Material lineMaterial;

    private void Start()
    {
        guards = GameObject.FindGameObjectsWithTag("Guard");
        amountGuards = guards.Length;
    }

    private void Update()
    {
        for (int i = 0; i < amountGuards; i++)
        {
            NavMeshPath p = guards[i].GetComponent<NavMeshAgent>().path;
            SecurityGuard g = guards[i].GetComponent<SecurityGuard>();
            if (g.patrolling)
            {
                for (int patrols = g.patrolPaths.Count, j = 0; j < patrols; j++)
                {
                    for (int locations = g.patrolPaths[j].corners.Length, k = 0; k < locations; k++)
                    {
                        // Each pair of neighbouring corners makes one segment, so a path of n
                        // corners gives n−1 lines and a single corner gives none.
                        if (k + 1 < locations)
                        {
                            Debug.DrawLine(g.patrolPaths[j].corners[k], g.patrolPaths[j].corners[k + 1], Color.green);
                        }
                    }
                }
            }
            else
            {
                for (int j = p.corners.Length, k = 0; k < j; k++)
                {
                    if (k + 1 < j)
                    {
                        Debug.DrawLine(p.corners[k], p.corners[k + 1], Color.green);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Unity calls this only for components on a camera's GameObject, after that camera renders;
    /// SetPass(0) binds lineMaterial for the GL calls, so it must be assigned.
    /// </summary>
    void OnPostRender()
    {
        lineMaterial.SetPass(0);
        GL.PushMatrix();
        {
             // In LINES mode every two vertices form one line, so each segment below emits four
             // vertices: one vertical line and one horizontal line.
             GL.Begin(GL.LINES);
            int lastTop = 0;
            for (int i = 0; i < amountGuards; i++)
            {
                SecurityGuard g = guards[i].GetComponent<SecurityGuard>();


                if (g.patrolling)
                {
                    GL.Color(Color.green);
                    int patrols = g.patrolPaths.Count;
                    if (patrols > 0)
                    {
                        for (int j = 0; j < patrols; j++)
                        {
                            for (int locations = g.patrolPaths[j].corners.Length, k = 0; k < locations; k++)
                            {
                                if (k + 1 < locations)
                                {


                                    // When the next corner is higher, the vertical line stands at
                                    // corner k, from its height+1 to the next corner's height+1;
                                    // otherwise it stands at corner k+1, spanning the same two
                                    // heights. For corners at y 0 and 2 that is a vertical from 1
                                    // to 3 at corner k and a flat line at 2.2; equal heights take
                                    // the else branch and give a zero-length vertical.
                                    if (g.patrolPaths[j].corners[k].y < g.patrolPaths[j].corners[k + 1].y)
                                    {
                                        lastTop = k + 1;
                                        GL.Vertex3(g.patrolPaths[j].corners[k].x, g.patrolPaths[j].corners[k].y + 1, g.patrolPaths[j].corners[k].z);
                                        GL.Vertex3(g.patrolPaths[j].corners[k].x, g.patrolPaths[j].corners[lastTop].y + 1, g.patrolPaths[j].corners[k].z);
                                    }
                                    else
                                    {
                                        lastTop = k;
                                        GL.Vertex3(g.patrolPaths[j].corners[k + 1].x, g.patrolPaths[j].corners[k].y + 1, g.patrolPaths[j].corners[k + 1].z);
                                        GL.Vertex3(g.patrolPaths[j].corners[k + 1].x, g.patrolPaths[j].corners[k + 1].y + 1, g.patrolPaths[j].corners[k + 1].z);
                                    }



                                    // The horizontal line joins both corners at the higher one's
                                    // height plus 0.2, picked through lastTop.
                                    GL.Vertex3(g.patrolPaths[j].corners[k].x, g.patrolPaths[j].corners[lastTop].y + .2f, g.patrolPaths[j].corners[k].z);
                                    GL.Vertex3(g.patrolPaths[j].corners[k + 1].x, g.patrolPaths[j].corners[lastTop].y + .2f, g.patrolPaths[j].corners[k + 1].z);
                                }
                            }
                        }
                    }



                }
                else
                {
                    GL.Color(Color.white);
                    // Guards that are not patrolling use the agent's path as it stands this frame.
                    NavMeshPath p = guards[i].GetComponent<NavMeshAgent>().path;
                    for (int j = 0; j < p.corners.Length; j++)
                    {
                        if (j + 1 < p.corners.Length)
                        {
                            if (p.corners[j].y < p.corners[j + 1].y)
                            {
                                lastTop = j + 1;
                                GL.Vertex3(p.corners[j].x, p.corners[j].y + 1, p.corners[j].z);
                                GL.Vertex3(p.corners[j].x, p.corners[lastTop].y + 1, p.corners[j].z);
                            }
                            else
                            {
                                lastTop = j;
                                GL.Vertex3(p.corners[j + 1].x, p.corners[j].y + 1, p.corners[j + 1].z);
                                GL.Vertex3(p.corners[j + 1].x, p.corners[j + 1].y + 1, p.corners[j + 1].z);
                            }



                            GL.Vertex3(p.corners[j].x, p.corners[lastTop].y + .2f, p.corners[j].z);
                            GL.Vertex3(p.corners[j + 1].x, p.corners[lastTop].y + .2f, p.corners[j + 1].z);
                        }
                    }
                }
            }
        }
        // GL.End and PopMatrix close the Begin and PushMatrix above; PopMatrix restores the matrix
        // that PushMatrix saved.
        GL.End();
        GL.PopMatrix();

    }

}
