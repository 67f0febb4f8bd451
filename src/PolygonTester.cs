using UnityEngine;

public class PolygonTester : MonoBehaviour 
{
	//This is an example of how to use the code.
	void Start()
	{
		//testing triangulation with a "C" shape
		Vector2[] points = {
			new Vector2(0,0),
			new Vector2(0,50),
			new Vector2(50,50),
			new Vector2(50,100),
			new Vector2(0,100),
			new Vector2(0,150),
			new Vector2(150,150),
			new Vector2(150,100),
			new Vector2(100,100),
			new Vector2(100,50),
			new Vector2(150,50),
			new Vector2(150,0)
		};
		
		Triangulator tri = new Triangulator(points);
		int[] indices = tri.Triangulate();
		
		//Switching the 2D points to 3D vectors.
		Vector3[] vertices = new Vector3[points.Length];
		// Points map to the XY plane with z at 0.
		for(int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = new Vector3(points[i].x, points[i].y, 0);
		}
		
		//Creating a mesh out of the triangles.
		Mesh msh = new Mesh();
		msh.vertices = vertices;
		// Triangulate returns index triples into the same point order, so they apply directly to
		// these vertices.
		msh.triangles = indices;
		msh.RecalculateNormals();
		msh.RecalculateBounds();
		
		//adding the mesh object.
		gameObject.AddComponent(typeof(MeshRenderer));
		MeshFilter filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		filter.mesh = msh;
		
	}

	
}
