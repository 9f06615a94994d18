using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertex normals from a mesh's triangles. Each face counts with its area (the length of its
/// cross product is twice the area), so thin slivers bend a normal less than large faces.
/// </summary>
public static class NormalSolver
{
	/// <summary>
	/// Smooths over the faces that share a vertex index, as Mesh.RecalculateNormals does. Vertices
	/// that the file splits at an edge keep that edge hard.
	/// </summary>
	public static void FastNormals(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		Vector3[] normals = new Vector3[vertices.Length];
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			int a = triangles[i];
			int b = triangles[i + 1];
			int c = triangles[i + 2];
			Vector3 faceNormal = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
			normals[a] += faceNormal;
			normals[b] += faceNormal;
			normals[c] += faceNormal;
		}
		for (int i = 0; i < normals.Length; i++)
		{
			normals[i] = normals[i].normalized;
		}
		mesh.normals = normals;
	}

	/// <summary>
	/// Smooths over every face that touches a vertex's position, also across split vertices,
	/// but not across edges where faces meet at more than angle degrees. A vertex takes each face
	/// at its position that lies within angle of one of its own faces (those using its index).
	/// Vertices are not split, so an index shared across a sharper edge still smooths it.
	/// </summary>
	public static void RecalculateNormals(Mesh mesh, float angle)
	{
		float cosineThreshold = Mathf.Cos(angle * Mathf.Deg2Rad);
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		int triangleCount = triangles.Length / 3;
		Vector3[] faceNormals = new Vector3[triangleCount];
		Vector3[] faceDirections = new Vector3[triangleCount];
		// The faces that use each vertex index, and the faces that touch each position
		List<int>[] ownFaces = new List<int>[vertices.Length];
		Dictionary<(long, long, long), List<int>> facesAtPosition = new Dictionary<(long, long, long), List<int>>();
		for (int t = 0; t < triangleCount; t++)
		{
			int a = triangles[t * 3];
			int b = triangles[t * 3 + 1];
			int c = triangles[t * 3 + 2];
			faceNormals[t] = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
			faceDirections[t] = faceNormals[t].normalized;
			for (int k = 0; k < 3; k++)
			{
				int v = triangles[t * 3 + k];
				if (ownFaces[v] == null)
				{
					ownFaces[v] = new List<int>();
				}
				ownFaces[v].Add(t);
				List<int> faces;
				if (!facesAtPosition.TryGetValue(PositionKey(vertices[v]), out faces))
				{
					faces = new List<int>();
					facesAtPosition.Add(PositionKey(vertices[v]), faces);
				}
				// A face with two corners at one position is listed once
				if (faces.Count == 0 || faces[faces.Count - 1] != t)
				{
					faces.Add(t);
				}
			}
		}
		Vector3[] normals = new Vector3[vertices.Length];
		for (int v = 0; v < vertices.Length; v++)
		{
			if (ownFaces[v] == null)
			{
				continue;
			}
			Vector3 sum = Vector3.zero;
			foreach (int other in facesAtPosition[PositionKey(vertices[v])])
			{
				foreach (int own in ownFaces[v])
				{
					if (Vector3.Dot(faceDirections[own], faceDirections[other]) >= cosineThreshold)
					{
						sum += faceNormals[other];
						break;
					}
				}
			}
			normals[v] = sum.normalized;
		}
		mesh.normals = normals;
	}

	// Positions count as one when they agree after rounding to 1e-5 units
	static (long, long, long) PositionKey(Vector3 p)
	{
		return ((long)Math.Round(p.x * 100000.0), (long)Math.Round(p.y * 100000.0), (long)Math.Round(p.z * 100000.0));
	}
}
