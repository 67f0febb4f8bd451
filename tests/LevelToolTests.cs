/*
 * Checks the level tools. MeshGenerator turns a ring of corners into wall quads and corner
 * waypoints, Triangulator splits a 2D polygon into triangles, and PolygonTester meshes the C
 * shape. Tests that need a scene load a fresh empty one first, so objects from earlier tests are
 * gone before waypoints are searched for by tag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelToolTests
{
    /// <summary>
    /// A 150 by 150 square with a 50 by 50 notch cut into each side edge, so its area is 22500 - 2
    /// × 2500 = 17500. Its twelve vertices triangulate into ten triangles, which is 30 indices.
    /// </summary>
    private static readonly Vector2[] CShape =
    {
        new Vector2(0, 0), new Vector2(0, 50), new Vector2(50, 50), new Vector2(50, 100),
        new Vector2(0, 100), new Vector2(0, 150), new Vector2(150, 150), new Vector2(150, 100),
        new Vector2(100, 100), new Vector2(100, 50), new Vector2(150, 50), new Vector2(150, 0)
    };

    private static MeshGenerator Building(params Vector3[] points)
    {
        Engine.RegisterScene("Empty", 0, () => { });
        Engine.LoadScene("Empty");
        // The prefab stays inactive because UnderThreePointsNothingIsBuilt expects the tag search
        // to find nothing, so the template itself must not count as a waypoint.
        GameObject prefab = new GameObject("Waypoint");
        prefab.tag = "Waypoint";
        prefab.AddComponent<WaypointScript>();
        prefab.SetActive(false);

        GameObject building = new GameObject("Building");
        building.AddComponent<MeshFilter>();
        building.AddComponent<MeshCollider>();
        MeshGenerator generator = building.AddComponent<MeshGenerator>();
        generator.points = points;
        generator.waypointPrefab = prefab;
        return generator;
    }

    [Fact]
    public void GenerateMeshBuildsEveryWallAndHandsTheMeshToTheCollider()
    {
        // Five corners give five walls of four vertices and two triangles each, so 20 vertices and
        // 30 indices, with no roof.
        MeshGenerator generator = Building(new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20), new Vector3(-5, 0, 10));

        generator.GenerateMesh();

        Mesh mesh = generator.GetComponent<MeshFilter>().mesh;
        Assert.Equal(20, mesh.vertices.Length);
        Assert.Equal(30, mesh.triangles.Length);
        Assert.Same(mesh, generator.GetComponent<MeshCollider>().sharedMesh);
        // The last wall joins the fifth corner back to the first, and its vertices start at 4 × 4
        // = 16. Vertex 16 is that corner on the ground, and vertex 19 is the first corner raised
        // one unit.
        Assert.Equal(new[] { 16, 18, 17, 18, 19, 17 }, mesh.triangles.Skip(24));
        Assert.Equal(new Vector3(-5, 0, 10), mesh.vertices[16]);
        Assert.Equal(new Vector3(0, 1, 0), mesh.vertices[19]);
    }

    [Fact]
    public void GenerateWaypointsLinksOneWaypointACornerInARing()
    {
        MeshGenerator generator = Building(new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20));

        generator.GenerateWaypoints();

        GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
        // Each waypoint sits half a unit outside its corner on both axes and half a unit up, so
        // corner (0, 0, 0) becomes (-0.5, 0.5, -0.5).
        Assert.Equal(new[] { "(-0.50, 0.50, -0.50)", "(20.50, 0.50, -0.50)", "(20.50, 0.50, 20.50)", "(-0.50, 0.50, 20.50)" },
            waypoints.Select(waypoint => waypoint.transform.position.ToString()));
        for (int i = 0; i < waypoints.Length; i++)
        {
            WaypointScript waypoint = waypoints[i].GetComponent<WaypointScript>();
            // (i + 3) % 4 is the previous corner, so waypoint 0 links to 3 and then to 1, closing
            // the ring.
            Assert.Equal(new[] { waypoints[(i + 3) % 4], waypoints[(i + 1) % 4] }, waypoint.primaryEdges);
            Assert.Same(generator.transform, waypoints[i].transform.parent);
        }
    }

    [Fact]
    public void UnderThreePointsNothingIsBuilt()
    {
        MeshGenerator generator = Building(new Vector3(0, 0, 0), new Vector3(20, 0, 0));

        generator.GenerateMesh();
        generator.GenerateWaypoints();

        // Two points make no polygon, so the mesh is never assigned.
        Assert.Null(generator.GetComponent<MeshFilter>().mesh);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Waypoint"));
    }

    /// <summary>
    /// Sums half the absolute cross product of each triangle, so each triangle's winding does not
    /// change the total.
    /// </summary>
    private static float Area(Vector2[] points, int[] triangles)
    {
        float area = 0f;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector2 a = points[triangles[i]];
            Vector2 b = points[triangles[i + 1]];
            Vector2 c = points[triangles[i + 2]];
            area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
        }
        return area;
    }

    [Fact]
    public void TriangulatorCoversTheCShapeInEitherWinding()
    {
        // The reversed copy checks that the opposite winding gives the same count and area.
        Vector2[] reversed = CShape.Reverse().ToArray();

        int[] triangles = new Triangulator(CShape).Triangulate();
        int[] reversedTriangles = new Triangulator(reversed).Triangulate();

        Assert.Equal(30, triangles.Length);
        Assert.Equal(30, reversedTriangles.Length);
        Assert.Equal(17500f, Area(CShape, triangles));
        Assert.Equal(17500f, Area(reversed, reversedTriangles));
        Assert.Empty(new Triangulator(new[] { new Vector2(0, 0), new Vector2(1, 0) }).Triangulate());
    }

    [Fact]
    public void PolygonTesterGivesItsObjectTheCShapeMesh()
    {
        Engine.RegisterScene("Empty", 0, () => { });
        Engine.LoadScene("Empty");
        GameObject tester = new GameObject("Tester");
        tester.AddComponent<PolygonTester>();

        // During one frame PolygonTester adds its MeshFilter and MeshRenderer and builds the mesh.
        Engine.RunFrame();

        Mesh mesh = tester.GetComponent<MeshFilter>().mesh;
        Assert.NotNull(tester.GetComponent<MeshRenderer>());
        // Vertex 6 is CShape's (150, 150) with z set to 0.
        Assert.Equal(new Vector3(150, 150, 0), mesh.vertices[6]);
        Assert.Equal(new Triangulator(CShape).Triangulate(), mesh.triangles);
    }
}
