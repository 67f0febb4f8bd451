/*
 * Turns a closed outline of points into a one-unit-high wall mesh used for both rendering and
 * collision, and places a ring of linked waypoints offset beside each corner. Both generators
 * treat the outline as closing from the last point back to the first. Each can be called on its
 * own, and the selection gizmo draws the same outline together with its offset side.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MeshGenerator : MonoBehaviour 
{
    public Vector3[] points;
    public GameObject waypointPrefab;
    public float waypointOffset = .5f;

	void OnDrawGizmosSelected()
	{
        if(points.Length < 2)
        {
            return;
        }

		for(int i = 1; i < points.Length; i++)
		{
            Vector3 normal = points[i] - points[i - 1];
            // Turns the segment direction a quarter turn in the xz-plane and flips it, giving the
            // unit normal to the right of travel; a segment along +x gets (0, 0, -1).
            normal = new Vector3(-normal.z, 0, normal.x);
            normal = -normal.normalized;

            Gizmos.DrawRay(points[i - 1], points[i] - points[i - 1]);
            Gizmos.DrawRay(points[i - 1] + normal, points[i] - points[i - 1]);
		}

        Gizmos.DrawRay(points[0], points[points.Length - 1] - points[0]);
	}

    public void GenerateMesh()
    {
        if(points.Length < 3)
        {
            Debug.Log("Mesh must be at least 3 points.");
            return;
        }

        Mesh mesh = new Mesh();
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        meshFilter.mesh = mesh;

        Debug.Log("Generate Mesh");

        List<Vector3> vertexes = new List<Vector3>();

        List<int> triangles = new List<int>();

        // Each segment adds four vertices (bottom then top at both ends) and two triangles over
        // them; segment i uses indices 4i to 4i+3, so 4 points fill 0 to 11 here.
        for(int i = 0; i < points.Length - 1; i++)
        {
            vertexes.Add(points[i]);
            vertexes.Add(points[i + 1]);

            vertexes.Add(points[i] + new Vector3(0,1,0));
            vertexes.Add(points[i + 1] + new Vector3(0,1,0));

            triangles.Add(i*4);
            triangles.Add(i*4 + 2);
            triangles.Add(i*4 + 1);
            
            triangles.Add(i*4 + 2);
            triangles.Add(i*4 + 3);
            triangles.Add(i*4 + 1);
        }

        // The closing wall from the last point back to the first takes the next four indices, from
        // (n-1)*4 onward, which is 12 to 15 for 4 points.
        vertexes.Add(points[points.Length - 1]);
        vertexes.Add(points[0]);

        vertexes.Add(points[points.Length - 1] + new Vector3(0,1,0));
        vertexes.Add(points[0] + new Vector3(0,1,0));

        triangles.Add((points.Length - 1)*4);
        triangles.Add((points.Length - 1)*4 + 2);
        triangles.Add((points.Length - 1)*4 + 1);

        triangles.Add((points.Length - 1)*4 + 2);
        triangles.Add((points.Length - 1)*4 + 3);
        triangles.Add((points.Length - 1)*4 + 1);

        // Offset all vertexes to be local to generator
        for(int i = 0; i < vertexes.Count; i++)
        {
            // Points are in world space while mesh vertices are local to the object, so the
            // generator's position is subtracted from each vertex.
            vertexes[i] -= transform.position;
        }

        mesh.vertices = vertexes.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // The same mesh backs the collider, so collisions match the drawn walls.
        GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    public void GenerateWaypoints()
    {
        List<GameObject> waypoints = new List<GameObject>();

        if (points.Length < 3)
        {
            Debug.Log("Mesh must be at least 3 points.");
            return;
        }

        // The first waypoint sits at the corner at points[0], built from the closing segment and
        // the first one, so waypoint k ends up at the corner of points[k].
        waypoints.Add(GenerateSingleWaypoint(points[points.Length - 1], points[0], points[1]));

        for (int i = 0; i < points.Length - 2; i++)
        {
            waypoints.Add(GenerateSingleWaypoint(points[i], points[i + 1], points[i + 2]));
        }

        waypoints.Add(GenerateSingleWaypoint(points[points.Length - 2], points[points.Length - 1], points[0]));

        for (int i = 0; i < waypoints.Count; i++)
        {
            waypoints[i].transform.parent = this.transform;
        }

        // Links each waypoint to its two neighbours by list position, wrapping at both ends, so
        // the waypoints form one closed ring.
        WaypointScript currentWaypoint = waypoints[0].GetComponent<WaypointScript>();
        currentWaypoint.primaryEdges.Add(waypoints[waypoints.Count - 1]);
        currentWaypoint.primaryEdges.Add(waypoints[1]);

        for (int i = 1; i < waypoints.Count - 1; i++)
        {
            currentWaypoint = waypoints[i].GetComponent<WaypointScript>();
            currentWaypoint.primaryEdges.Add(waypoints[i - 1]);
            currentWaypoint.primaryEdges.Add(waypoints[i + 1]);
        }

        currentWaypoint = waypoints[waypoints.Count - 1].GetComponent<WaypointScript>();
        currentWaypoint.primaryEdges.Add(waypoints[waypoints.Count - 2]);
        currentWaypoint.primaryEdges.Add(waypoints[0]);
    }

    GameObject GenerateSingleWaypoint(Vector3 point1, Vector3 point2, Vector3 point3)
    {
        Vector3 normal1 = point2 - point1;
        normal1 = new Vector3(-normal1.z, 0, normal1.x);
        normal1 = -normal1.normalized;

        Vector3 normal2 = point3 - point2;
        normal2 = new Vector3(-normal2.z, 0, normal2.x);
        normal2 = -normal2.normalized;

        // Both segments are shifted along their normals by waypointOffset and the shifted lines
        // are intersected; for corners (0,0), (2,0), (2,2) in xz with offset 0.5, the lines z =
        // -0.5 and x = 2.5 meet at (2.5, -0.5).
        Vector3 p1p1 = point1 + normal1 * waypointOffset;
        Vector3 p1p2 = point2 + normal1 * waypointOffset;
        Vector3 p2p1 = point2 + normal2 * waypointOffset;
        Vector3 p2p2 = point3 + normal2 * waypointOffset;

        Vector2 p1 = new Vector2(p1p1.x, p1p1.z);
        Vector2 p2 = new Vector2(p1p2.x, p1p2.z);
        Vector2 p3 = new Vector2(p2p1.x, p2p1.z);
        Vector2 p4 = new Vector2(p2p2.x, p2p2.z);

        Vector2 intersection = GetIntersection(p1, p2, p3, p4);
        
        Vector3 waypointPos = new Vector3(intersection.x, 0.5f, intersection.y);
        return Instantiate(waypointPrefab, waypointPos, Quaternion.identity);
    }

    /// <summary>
    /// Intersects two infinite lines, each given by two points, using determinants; parallel or
    /// collinear segments make the shared denominator zero, giving an infinite or NaN result.
    /// </summary>
    Vector2 GetIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        return new Vector2(((p1.x*p2.y - p1.y*p2.x)*(p3.x-p4.x) - (p1.x - p2.x)*(p3.x*p4.y - p3.y*p4.x))
                             / ((p1.x-p2.x)*(p3.y-p4.y) - (p1.y-p2.y)*(p3.x-p4.x)),
                             ((p1.x*p2.y - p1.y*p2.x)*(p3.y-p4.y) - (p1.y - p2.y)*(p3.x*p4.y - p3.y*p4.x))
                             / ((p1.x-p2.x)*(p3.y-p4.y) - (p1.y-p2.y)*(p3.x-p4.x)));
    }
}
