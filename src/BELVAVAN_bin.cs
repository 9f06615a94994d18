/*
 * Loads a binary scene format from a file, from gzip data or from a given array into one shared
 * buffer, checks its header, and rebuilds it in Unity as a GameObject tree with meshes, materials
 * and optional colliders. Reading runs either all at once through BufferToScene, or step by step
 * through BufferToSceneBegin, repeated BufferToSceneIterate calls and BufferToSceneEnd, which
 * share the static reader, stream, offset and rotation. After a seven-byte header the body is a
 * sequence of records, each led by a one-character tag and ended by a zero byte. Transform records
 * set curGameObject, which later mesh and reference records attach to, so record order in the
 * buffer matters. Per-object and total mesh, vertex and triangle counts are gathered as records
 * are read.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Compression;
using UnityEngine;
using System.Collections.Generic;


public static class BELVAVAN_bin
{
	/// <summary>
	/// The object most recently created by a transform record; mesh and reference records add their
	/// components and children to it.
	/// </summary>
	public static GameObject curGameObject = null;
	/// <summary>
	/// The first transform read in the current load; the next load destroys it and everything under
	/// it.
	/// </summary>
	public static GameObject rootGameObject = null;
	
	static byte[] buffer = null;
	static System.Text.UTF8Encoding enc = null;
	
	/// <summary>
	/// Mesh, vertex and triangle counts keyed by the name of the object that owns the meshes, plus
	/// entries copied for reference records.
	/// </summary>
	public static Dictionary<string, ChildInfo> statistics = new Dictionary<string, ChildInfo>();
	
	public static int totalVerts = 0;
	public static int totalTris = 0;
	public static int totalMeshes = 0;
	public static int referenceTris = 0;
	public static int referenceVerts = 0;
	public static int referenceMeshes = 0;
	
	/// <summary>
	/// Running count of consumed bytes, advanced by hand beside each read.
	/// </summary>
	static int offset = 0;
	
	// BELVAVAN buffer access
	public static byte[] GetBuffer()
	{
		return buffer;
	}
	// BELVAVAN buffer access
	public static void SetBuffer(byte[] newBuffer)
	{
		buffer = new byte[0];
		buffer = newBuffer;
	}

	public static void ClearBuffer()
	{
		buffer = new byte[0];
		// Forces a collection so the previous array, possibly large, can be reclaimed right away.
		GC.Collect();
	}

	
	static char[] magic;
	public static int fileVersion;
	public static String fileXML;
	public const int maxFileVersion = 3;
	
	/// <summary>
	/// Number of child objects created by reference records in the current load.
	/// </summary>
	public static int sharedCount = 0;
	
	public static bool Load3D(string fileName)
	{
		int i = Environment.TickCount;
		// A missing file returns false without logging.
		if(File.Exists(fileName)==false)return false;
		try
		{
			buffer = File.ReadAllBytes(fileName);
			i = Environment.TickCount - i;
			Log(i.ToString() + " ms to read file " + fileName);
			// The file stays in buffer even when the header check fails.
			return ValidateBuffer();
		}
		catch (Exception ex)
		{
			Log(ex.Message);
			return false;
		}
	}
	public static bool LoadGZ(string fileName)
	{
		int i = Environment.TickCount;
		if(File.Exists(fileName)==false)return false;
		try
		{
			
			byte[] gzBuffer = File.ReadAllBytes(fileName);
			// The first two bytes must match the gzip signature; a file shorter than two bytes
			// throws, and the catch reports it.
			if (gzBuffer[0] != 0x1f || gzBuffer[1] != 0x8b) return false;
			buffer = Decompress(gzBuffer);
			i = Environment.TickCount - i;
			Log(i.ToString() + " ms to read file " + fileName);
			return ValidateBuffer();
		}
		catch (Exception ex)
		{
			Log(ex.Message);
			return false;
		}
	}

	
	public static bool Save3D(string fileName)
	{
		// An empty buffer writes nothing and returns false.
		if(buffer.Length==0)return false;
		try
		{
			File.WriteAllBytes(fileName,buffer);
		    return true;
		}
		catch (Exception ex)
		{
			Log(ex.Message);
			return false;
		}
	}
	public static bool SaveGZ(string fileName)
	{
		if(buffer.Length==0)return false;
		try
		{
			byte[] gzBuffer = Compress(buffer);
			File.WriteAllBytes(fileName,gzBuffer);
		    return true;
		}
		catch (Exception ex)
		{
			Log(ex.Message);
			return false;
		}
	}
	
	/// <summary>
	/// Same steps as LoadGZ, for gzip data already in memory.
	/// </summary>
	public static bool SetBufferFromGZ(byte[] gzBuffer)
	{
		try
		{
			if (gzBuffer[0] != 0x1f || gzBuffer[1] != 0x8b) return false;
			buffer = Decompress(gzBuffer);
			return ValidateBuffer();
		}
		catch (Exception ex)
		{
			Log(ex.Message);
			return false;
		}
	}
	
	static BinaryReader breader = null;
	
	static MemoryStream memoryStream;
	
	static Quaternion addRotation;
	
	static GameObject sceneRoot;
	
	public static bool BufferToScene(Quaternion additionalRotation)
	{
		try
		{
			// A failure here is logged, and loading goes on with whatever shaders were set before.
			BELVAVAN_mat.Init();
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
		offset = 0;
		addRotation = additionalRotation;
		totalVerts = 0;
		totalTris = 0;
		totalMeshes = 0;
		referenceVerts = 0;
		referenceTris = 0;
		referenceMeshes = 0;
		statistics.Clear();
		// Destroying the previous tree first keeps GameObject.Find, used for parents and
		// references, from resolving names to objects of an earlier load.
		if(rootGameObject!=null)UnityEngine.Object.DestroyImmediate(rootGameObject);
		curGameObject = null;
		rootGameObject = null;
		enc = new System.Text.UTF8Encoding();
		memoryStream = new MemoryStream(buffer);
		breader = new BinaryReader(memoryStream);

		// Header: three magic characters, then a little-endian Int32 version, seven bytes in all.
		magic = breader.ReadChars(3);offset += 3;
		fileVersion = breader.ReadInt32(); offset += 4;
		sharedCount = 0;
		// Reads records until a zero byte comes next; any exception in a record, including a read
		// past the end, ends the loop rather than the call, so the method returns true even when
		// the load is partial.
		while (breader.PeekChar() != 0x00)
		{
			try
			{
			char tag = breader.ReadChar();offset++;
			if (tag == 't')//a transform
			{
				ReadTransform(breader);
			}
			else if (tag == 'm') //a mesh
			{
				ReadMesh(breader);
			}
			else if (tag == 'r') //a reference 
			{
				CloneMeshes(breader);
			}
			else if (tag == 'x') //info XML
			{
				ReadInfoXML();
			}
			else if (tag == 'd')
			{
				
			}
			else
			{
				Log("Unexpected tag (BufferToScene): " + tag.ToString());
				break;
			}
			} catch {break;}
		}

		breader.Close();
		memoryStream.Close();
		return true; //success;
	}
	
	/// <summary>
	/// Does the setup and header read of BufferToScene without reading records, so a caller can
	/// spread the work over frames with BufferToSceneIterate and finish with BufferToSceneEnd.
	/// </summary>
	public static void BufferToSceneBegin(Quaternion additionalRotation)
	{
		if (buffer.Length != 0)
		{
			Debug.Log("Buffer size =" + GLB.GetMemStr(buffer.Length));
		}
		// Start time used by BufferToSceneEnd for the throughput log.
		tc = Environment.TickCount;
		largeMeshes = 0;
		sumNormals = 0;
		BELVAVAN_mat.Init();
		addRotation = additionalRotation;
		totalVerts = 0;
		totalTris = 0;
		totalMeshes = 0;
		referenceVerts = 0;
		referenceTris = 0;
		referenceMeshes = 0;
		statistics.Clear();
		if(rootGameObject!=null)UnityEngine.Object.DestroyImmediate(rootGameObject);
		curGameObject = null;
		rootGameObject = null;
		enc = new System.Text.UTF8Encoding();
		memoryStream = new MemoryStream(buffer);
		breader = new BinaryReader(memoryStream);
		offset = 0;
		magic = breader.ReadChars(3);offset += 3;
		fileVersion = breader.ReadInt32(); offset += 4;
		sharedCount = 0;
	}
	public static void BufferToSceneEnd()
	{
		int elapsed = Environment.TickCount - tc;
		// Elapsed time is in milliseconds, e.g. 1,000,000 bytes over 400 ms gives 2500000.
		// Zero elapsed falls back to the length to avoid dividing by zero.
		float bytesRate = elapsed == 0 ? buffer.Length : buffer.Length * 1000f / elapsed;
		Debug.Log("Bytes per second = " + bytesRate.ToString("f2") + ", large meshes = " + largeMeshes.ToString() + ", normal calculations = " + sumNormals.ToString());
		breader.Close();
		memoryStream.Close();
		addRotation = Quaternion.identity;
	}
	
	
	/// <summary>
	/// Reads one record per call and reports its tag through currentTag, which stays '.' when
	/// nothing was read; returns false on the terminating zero byte, an unknown tag or any error.
	/// </summary>
	public static bool BufferToSceneIterate(out char currentTag)
	{
		// Init empties the material cache on every call, so materials are shared only among meshes
		// read in the same step.
		BELVAVAN_mat.Init();
		currentTag = '.';
		try
		{
	
		if (breader.PeekChar() != 0x00)
		{
			try
			{
			char tag = breader.ReadChar();offset++;
			currentTag = tag;
			if (tag == 't')//a transform
			{
				ReadTransform(breader);
			}
			else if (tag == 'm') //a mesh
			{
				ReadMesh(breader);
			}
			else if (tag == 'r') //a reference 
			{
				CloneMeshes(breader);
			}
			else if (tag == 'x') //info XML
			{
				ReadInfoXML();
			}
			else if (tag == 'd')
			{
				
			}
			else return false;
			} catch {return false;}
			return true;
		}
		else return false;
		} catch (Exception ex) {Debug.Log(ex.Message);return false;}
	}
	
	/// <summary>
	/// Accepts 'S','P','P' followed by a version Int32 whose low byte is at most maxFileVersion and
	/// whose other three bytes are zero; bytes 03 00 00 00 give version 3. A buffer shorter than
	/// seven bytes fails through the catch.
	/// </summary>
	static bool ValidateBuffer()
	{
		try
		{
		if (buffer[0] == (byte)'S' &&
		    buffer[1] == (byte)'P' &&
		    buffer[2] == (byte)'P' &&
		    buffer[3] >= 0 &&
		    buffer[3] <= maxFileVersion &&
		    buffer[4] == 0 &&
		    buffer[5] == 0 &&
		    buffer[6] == 0) return true;
		else return false;
		}
		catch{return false;}
	}
	
	static void ReadInfoXML()
	{
		
		// Length-prefixed UTF-8 text; a length of zero or less leaves fileXML as it was.
		int bytesToRead = breader.ReadInt32();offset += 4;

		if(bytesToRead>0)
		{
		fileXML = enc.GetString(breader.ReadBytes(bytesToRead));
		offset += bytesToRead;
		
		}
	}
	
	/// <summary>
	/// Record layout: parent name and object name, each an Int32 byte length followed by UTF-8
	/// bytes, then position (3 floats), rotation (4 floats) and scale (3 floats), 40 bytes after
	/// the names.
	/// </summary>
	static void ReadTransform(BinaryReader breader)
	{
		string parentName = "";
		string objectName = "";
		

		int bytesToRead = breader.ReadInt32();offset += 4;

		byte[] chars = null;
		if(bytesToRead>0)
		{
		chars = breader.ReadBytes(bytesToRead);
		parentName = enc.GetString(chars);
		offset += bytesToRead;
		}
		
		bytesToRead = breader.ReadInt32();offset += 4;
		if (bytesToRead > 0)
		{
			chars = breader.ReadBytes(bytesToRead);
			objectName = enc.GetString(chars);
			offset += bytesToRead;
		}

		Vector3 position = new Vector3(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());offset += 12;
		// Only x, y and z are used, as Euler angles in degrees through ConvertRotation; w is read
		// to keep the stream aligned.
		Vector4 quaternion = new Vector4(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());offset += 16;
		Vector3 scale = new Vector3(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());offset += 12;
		
		curGameObject = new GameObject();
		curGameObject.name = objectName;
		if (parentName.Length > 0)
		{
			try
			{
				// Find returns null for an unknown name, so taking .transform throws and the catch
				// leaves the object at the scene root.
				curGameObject.transform.parent = GameObject.Find(parentName).transform;
			}
			catch//parent not found
			{
				curGameObject.transform.parent = null;
			}
			// A child pose is local to its parent; additionalRotation is applied only to top-level
			// objects below.
			curGameObject.transform.localPosition = position;
			curGameObject.transform.localRotation  = ConvertRotation(quaternion.x, quaternion.y, quaternion.z);
		}
		else
		{
			curGameObject.transform.position = position;
			curGameObject.transform.rotation = addRotation * ConvertRotation(quaternion.x, quaternion.y, quaternion.z);
		}
		// Set after parenting, which keeps the world scale.
		curGameObject.transform.localScale = scale;
		if (rootGameObject == null) rootGameObject = curGameObject;
	}
	
	/// <summary>
	/// Reference record: the same two length-prefixed names form the path "/parent/object" to an
	/// object already built, whose direct children are duplicated under curGameObject, sharing
	/// their meshes and materials instead of reading new geometry.
	/// </summary>
	static void CloneMeshes(BinaryReader breader)
	{
		string parentName = "";
		string objectName = "";
		int bytesToRead = breader.ReadInt32();offset += 4;
		byte[] chars = null;

		if(bytesToRead>0)
		{
		chars = breader.ReadBytes(bytesToRead);
		parentName = enc.GetString(chars);
		offset += bytesToRead;
		}
		
		bytesToRead = breader.ReadInt32();offset += 4;
		if (bytesToRead > 0)
		{
			chars = breader.ReadBytes(bytesToRead);
			objectName = enc.GetString(chars);
			offset += bytesToRead;
		}

		GameObject other = GameObject.Find("/" + parentName + "/" + objectName);
		
		if (other != null)
		{
		 //child
			ChildInfo ci;
		foreach(Transform cr1 in other.transform)
		{
			GameObject origCld = cr1.gameObject;
			
			GameObject newCld = new GameObject();
			// Each copy takes the original name with "R" appended and an identity local pose, so
			// it sits exactly at curGameObject.
			newCld.name = origCld.name+"R";
			newCld.transform.parent = curGameObject.transform;
			newCld.transform.localRotation = Quaternion.identity;
			newCld.transform.localPosition = Vector3.zero;
			newCld.transform.localScale = Vector3.one;
			
			MeshFilter origCldmf = origCld.GetComponent<MeshFilter>();
			if(origCldmf) //FOUND A CHILD MESH
			{
				
				newCld.AddComponent<MeshFilter>().sharedMesh = origCldmf.sharedMesh;
				
			}
			
			MeshRenderer origCldmr = origCld.GetComponent<MeshRenderer>();
			if (origCldmr) //WE FOUND A CHILD RENDERER
			{
				try
				{
				// A null material throws here; the error is only logged and the copy proceeds.
				origCldmr.sharedMaterial.enableInstancing = true;
				}
				catch (Exception ex)
				{
					Debug.Log(ex.Message);
				}
				
				newCld.AddComponent<MeshRenderer>().sharedMaterial = origCldmr.sharedMaterial;
			}
			if (GLB.useMeshColliders)
			{
				if (origCld.GetComponent<MeshCollider>())
				{
					MeshCollider mc = newCld.AddComponent<MeshCollider>();
					mc.cookingOptions = MeshColliderCookingOptions.None;
				}
			}
			sharedCount++;
		}//end foreach
		objectName = curGameObject.name;
		
		// The original needs a statistics entry, meaning meshes were read under it; otherwise the
		// lookup throws and the caller stops reading. The copied counts go into both the totals
		// and the reference totals.
		ci = statistics[other.name];
		ci.isReference = true;
		statistics.Add(objectName, ci);
		totalMeshes += ci.meshCount;
		totalVerts += ci.vertexCount;
		totalTris += ci.triangleCount;
		referenceMeshes += ci.meshCount;
		referenceVerts += ci.vertexCount;
		referenceTris += ci.triangleCount;
		
		}
		else
		{
			Log("Reference not found!");
		}
	}
	/// <summary>
	/// Meshes above 65535 vertices or indices, for the end-of-load log.
	/// </summary>
	static int largeMeshes = 0;
	/// <summary>
	/// Milliseconds spent computing normals.
	/// </summary>
	static int sumNormals = 0;
	
	static int tc = 0;
	/// <summary>
	/// Mesh record: vertex count, triangle count and flags as Int32s, then per-vertex positions,
	/// optional normals (flag 0x02), tangents (0x04) and UVs (0x08), then three Int32 indices per
	/// triangle, then a colour block that depends on the version. The mesh goes on curGameObject,
	/// whose parent names the statistics entry.
	/// </summary>
	static void ReadMesh(BinaryReader breader)
	{
		int vertexCount = breader.ReadInt32();offset += 4;
		int triangleCount = breader.ReadInt32();offset += 4;
		int flags = breader.ReadInt32();offset += 4;
		
		long remainingBytes = breader.BaseStream.Length - breader.BaseStream.Position;
		// Positions and indices alone take 12 bytes per vertex and per triangle, so 100 vertices
		// and 50 triangles need at least 1800 remaining bytes; long arithmetic keeps large counts
		// from overflowing before the comparison.
		if (vertexCount < 0 || triangleCount < 0 ||
		    (long)vertexCount * 12 + (long)triangleCount * 12 > remainingBytes)
		{
			throw new InvalidDataException("Mesh element counts exceed the remaining buffer size");
		}

		totalMeshes++;
		totalVerts += vertexCount;
		totalTris += triangleCount;
		
		// curGameObject must have a parent, so a mesh record has to follow a child transform
		// record.
		string parentName = curGameObject.transform.parent.gameObject.name;

		ChildInfo ci;
		if (statistics.ContainsKey(parentName))
		{
			ci = statistics[parentName];
		}
		else
		{
			ci = new ChildInfo();
		}

		ci.meshCount++;
		ci.triangleCount += triangleCount;
		ci.vertexCount += vertexCount;
		if(statistics.ContainsKey(parentName)==false)statistics.Add(parentName, ci);	
		
		Vector3[] Verts = new Vector3[vertexCount];
		
		int stride = 12;
			Vector3 t = new Vector3(0f,0f,0f);
			for (int i = 0; i < vertexCount; i++)
			{
				t.x = breader.ReadSingle();
				t.y = breader.ReadSingle();
				t.z = breader.ReadSingle();
				
				Verts[i] = t;
				offset += stride;
				
				// Version 0 vertices are converted by negating x and swapping y and z, so (1, 2,
				// 3) becomes (-1, 3, 2).
				if (fileVersion == 0)
				{
					Verts[i].x = -Verts[i].x;
					float tf = Verts[i].y;
					Verts[i].y = Verts[i].z;
					Verts[i].z = tf;
				}
			}
		
			Mesh msh = new Mesh();
			// 32-bit indices allow meshes above 65535 vertices.
			msh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
			msh.vertices = Verts;
			
			Vector3 normal = new Vector3(0f,0f,0f);
			
			
			if ((flags & 0x02) == 0x02)
			{
				
				Vector3[] normals = new Vector3[vertexCount];
				for (int i = 0; i < vertexCount; i++) {
					
					normal.x = breader.ReadSingle();
					normal.y = breader.ReadSingle();
					normal.z = breader.ReadSingle();
				
					normals[i] = normal;
					offset += stride;
			
					
				}
				
				msh.normals = normals;
			
			}
			
			Vector4 tangent = new Vector4(0f,0f,0f,0f);
		
			stride = 16;
			if ((flags & 0x04) == 0x04)
			{
				Vector4[] tangents = new Vector4[vertexCount];
				for (int i = 0; i < vertexCount; i ++)
				{
					tangent.x = breader.ReadSingle();
					tangent.y = breader.ReadSingle();
					tangent.z = breader.ReadSingle();
					tangent.w = breader.ReadSingle();
					tangents[i] = tangent;
					offset += stride;
			
				}
			
				
				msh.tangents = tangents;
			}
	
				
			stride = 8;
			Vector2 uv = new Vector2(0f,0f);
			
			if ((flags & 0x08) == 0x08)
			{
				Vector2[] UVs = new Vector2[vertexCount];
				
				for (int i = 0; i < vertexCount; i++)
				{
					uv.x = breader.ReadSingle();
					uv.y = breader.ReadSingle();
					
					UVs[i] = uv;
					offset += stride;
				}
				msh.uv = UVs;
				
			}

		int[] faces = new int[triangleCount * 3];
		stride = 12;
		for (int i = 0; i < triangleCount; i++)
		{
			int j = i * 3;
			faces[j] = breader.ReadInt32();
			faces[j + 1] = breader.ReadInt32();
			faces[j + 2] = breader.ReadInt32();
			offset += stride;
		}
		msh.triangles = faces;
		Color Tint;
		// Version 2 block: length-prefixed map name, tint, diffuse colour and a shininess float,
		// of which only the tint is used. Other versions store just the tint, 16 bytes.
		if (fileVersion == 2)
		{
			
			int maplen = breader.ReadInt32();
			offset += 4;
			if (maplen > 0)
			{
				byte[] chars = breader.ReadBytes(maplen);
				string mapname = enc.GetString(chars);
				offset += maplen;
			}

			Tint = new Color(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());
			offset += 16;
			Color Diff = new Color(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());
			offset += 16;
			float Shin = breader.ReadSingle();
		}
		else
		{
			Tint = new Color(breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle(), breader.ReadSingle());
			offset += 16;
			Color Diff = new Color(0.75f, 0.75f, 0.75f, 1.0f);
		}
		MeshFilter mf = curGameObject.AddComponent<MeshFilter>();
		// Without stored normals they are computed here, and the time taken is added to
		// sumNormals.
		if ((flags & 0x02) != 0x02)
		{
			int t1 = Environment.TickCount;
			NormalSolver.FastNormals(msh);
			sumNormals = sumNormals + Environment.TickCount - t1;
		}
		mf.mesh = msh;
		MeshRenderer mr = curGameObject.AddComponent<MeshRenderer>();
		string sharedMatKey = "";
		// Materials are shared by colour: transparent tints key on "T" plus RGBA hex, opaque ones
		// on "O" plus RGB hex, so pure red gives "OFF0000".
		if (Tint.a < 1f)
		{
			sharedMatKey = "T" + ColorUtility.ToHtmlStringRGBA(Tint);
		} else
		{
			sharedMatKey = "O" + ColorUtility.ToHtmlStringRGB(Tint);
		}

		mr.sharedMaterial = BELVAVAN_mat.GetMaterial(sharedMatKey, Tint);


		// This discards the position and rotation read by the preceding transform record, leaving
		// the object aligned with its parent; the scale is kept.
		curGameObject.transform.localRotation = Quaternion.identity;
		curGameObject.transform.localPosition = Vector3.zero;
		
		if (GLB.useMeshColliders)
		{
			MeshCollider mc = curGameObject.AddComponent<MeshCollider>();
			mc.cookingOptions = MeshColliderCookingOptions.None;
			mc.sharedMesh = msh;
		}
		
		
		if(msh.vertices.Length>65535 || msh.triangles.Length>65535)
		{
			largeMeshes++;
		}
	}
	
	/// <summary>
	/// Builds a rotation from Euler angles in degrees; with Xrot * Zrot * Yrot, the Y rotation is
	/// applied to a vector first, then Z, then X.
	/// </summary>
	public static Quaternion ConvertRotation(float x, float y, float z)
	{
		Quaternion Xrot = Quaternion.AngleAxis(x, Vector3.right);
		Quaternion Yrot = Quaternion.AngleAxis(y, Vector3.up);
		Quaternion Zrot = Quaternion.AngleAxis(z, Vector3.forward);
		return Xrot * Zrot * Yrot;
	}
	
    private static void Log(string msg)
    {
		Debug.Log(msg);
    }
	
	
	/// <summary>
	/// Copies the decompressed output in 4096-byte chunks until Read returns zero.
	/// </summary>
	public static byte[] Decompress(byte[] gzip)
    {
		byte[] ret = null;
       // Create a GZIP stream with decompression mode.
	    // ... Then create a buffer and write into while reading from the GZIP stream.
		using (MemoryStream memStream = new MemoryStream(gzip))
		{
		using (GZipStream stream = new GZipStream(memStream, CompressionMode.Decompress))
		{
			const int size = 4096;
			byte[] buffer = new byte[size];
			using (MemoryStream memory = new MemoryStream())
			{
				int count = 0;
				count = stream.Read(buffer, 0, size);
				while (count > 0)
				{
					memory.Write(buffer, 0, count);
					memory.Flush();
					count = stream.Read(buffer, 0, size);
				}
				ret = memory.ToArray();
				memory.Close();
			}
			stream.Close();
		}
			memStream.Close();
		}
		return ret;
    }

    public static byte[] Compress(byte[] raw)
    {
		    using (MemoryStream memory = new MemoryStream()) {
		        // leaveOpen keeps memory readable after the gzip stream is disposed, which is when
		        // its last compressed bytes are written.
		        using (GZipStream stream = new GZipStream(memory, CompressionMode.Compress, true)) {
		            stream.Write(raw, 0, raw.Length);
		        }
		        return memory.ToArray();
		    }
    }
    
    
}
