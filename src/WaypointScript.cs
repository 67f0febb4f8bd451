using System.Collections.Generic;
using UnityEngine;

public class WaypointScript : MonoBehaviour
{
    public List<GameObject> primaryEdges = new List<GameObject>();

    /// <summary>
    /// One of the edges at random; lastWaypoint is left out whenever another edge exists, so a
    /// walker never turns straight back.
    /// </summary>
    public GameObject GetNextWaypoint(GameObject lastWaypoint)
    {
        List<GameObject> choices = new List<GameObject>(primaryEdges);
        if (choices.Count > 1)
        {
            choices.Remove(lastWaypoint);
        }
        return choices[Random.Range(0, choices.Count)];
    }
}
