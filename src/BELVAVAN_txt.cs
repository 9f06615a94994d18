/*
 * Converts a line-based text description of a transform hierarchy with meshes into a binary byte
 * array, which it stores in the public buffer. Load reads the file, drops lines starting with
 * "//", checks the header and version, then walks records tagged "t", "m" and "r". Each record is
 * written through a BinaryWriter as a one-character tag followed by length-prefixed UTF-8 strings,
 * 4-byte floats and ints. The private helpers split one line on single spaces; on bad input they
 * log and return default values instead of throwing. All state is static, and each Load resets
 * subMeshCount and overwrites lines and fileVersion.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using System.Text;

public static class BELVAVAN_txt{
	/// <summary>
	/// Number of "m" records since the last "t" record. Each "t" and each Load reset it, and it
	/// numbers the extra per-mesh transforms Mesh1, Mesh2 and so on.
	/// </summary>
	private static int subMeshCount=0;
	/// <summary>
	/// Read from the second kept line. Values above 0 switch coordinates and winding order to
	/// left-handed, and 2 or more select the longer material layout. It stays -1 until a Load
	/// parses it.
	/// </summary>
	private static int fileVersion=-1;

    /// <summary>
    /// Assigned only when a Load succeeds, so a failed Load leaves the previous result in place.
    /// </summary>
    public static byte[] buffer; //Data from loadet text file
    /// <summary>
    /// Kept lines of the current file, with comment lines removed, indexed by curLine in Load.
    /// </summary>
    private static string[] lines;

    /// <summary>
    /// Factor multiplies only vertex coordinates; transform positions and scales are read with a
    /// factor of 1. Returns true only when every record was converted; any exception is logged and
    /// turns into false.
    /// </summary>
    public static bool Load(string fn, float Factor){
        try{
            int startTime = Environment.TickCount;
            subMeshCount = 0;
            if (File.Exists(fn)){
                string[] crLines; //Original data
                try{
                    crLines = File.ReadAllLines(fn);
                }catch(Exception e){
                    Log("ERROR: "+e.Message);
                    return false;
                }
                //-Remove comments
                int idx = 0;
                // Two passes: the first counts the kept lines so the array is sized exactly, the
                // second copies them. A line with whitespace before "//" is kept.
                for (int i = 0; i < crLines.Length; i++)
                {
                    if (!crLines[i].StartsWith("//")) idx++;
                }
                lines = new string[idx];
                idx = 0;                
                for (int i = 0; i < crLines.Length; i++)
                {
                    if (!crLines[i].StartsWith("//"))
                    {
                        crLines[i] = crLines[i].Replace("\n", "");
                        crLines[i] = crLines[i].Replace("\r", "");
                        lines[idx] = crLines[i];
                        idx++;
                    }
                }
                //-

                UTF8Encoding encoding = new UTF8Encoding();
                // Output is built in memory and copied into buffer only after the last record.
                MemoryStream outStream = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(outStream);
                byte[] bInline;

                string curTransformName="",curMeshName="", subMeshParentName="";
                // Defaults of zero position, identity rotation and unit scale. An "m" record
                // reuses the most recent "t" values, or these defaults if it comes before any "t".
                Vector_3 curTransformPos = new Vector_3(0, 0, 0);
                Vector_4 curTransformRot = new Vector_4(0, 0, 0, 1);
                Vector_3 curTransformScale = new Vector_3(1, 1, 1);

                // The first kept line must be "BRIREREL" and the second an integer. A non-numeric or
                // missing line throws, and the outer catch returns false.
                fileVersion = Convert.ToInt32(lines[1]);
                // A negative version also ends here with "Wrong header!".
                if ((lines[0] == "BRIREREL") && (fileVersion >= 0)){
                    int curLine = 2;                                        
                    // BinaryWriter encodes chars as UTF-8 by default, so these are three single
                    // bytes, followed by the version as a 4-byte int.
                    bw.Write('S');
                    bw.Write('P');
                    bw.Write('P');
                    bw.Write(fileVersion);
                    // Each record starts with a tag line, and the loop runs to the last kept line.
                    // A record cut short at the end of the file indexes past the array, and the
                    // outer catch returns false.
                    while (curLine < lines.Length){
                        string kind = lines[curLine];
                        curLine++;
                        // A "t" record takes five lines: parent name, mesh name, position,
                        // rotation and scale. It is written as 't', two length-prefixed strings
                        // and ten floats.
                        if (kind == "t"){ //Transform
                            // This makes the next "m" record take this transform's mesh name as
                            // its parent and restart numbering at Mesh1.
                            subMeshCount = 0;
                            string parentName = lines[curLine];
                            curLine++;
                            curMeshName = lines[curLine];
                            curLine++;
                            curTransformPos = GetVector3(lines[curLine], 1);
                            // Swaps y and z, for example (1, 2, 3) becomes (1, 3, 2).
                            if (fileVersion > 0) curTransformPos = ToLeftHanded(curTransformPos);//vertices are in left-handed, so change both, vertex coordinate and translation vector
                            curLine++;
                            curTransformRot = GetQuaternion(lines[curLine]);
                            if (fileVersion > 0){//for left-handed the coordinates are swapped (x = x, y = z, z = y), which implicates swapped signs for the inclination
                                //Assume x = c1, y = c2, z = c3 und w = c0
                                float tmp = curTransformRot.z;
                                // y and z are exchanged and x, y and z change their signs; w keeps its value.
                                // Example: (0.1, 0.2, 0.3, 0.9) becomes (-0.1, -0.3, -0.2, 0.9).
                                curTransformRot.z = -curTransformRot.y;
                                curTransformRot.y = -tmp;
                                curTransformRot.x = -curTransformRot.x;
                            }

                            curLine++;
                            // Scale is read with a factor of 1 and without the y/z swap.
                            curTransformScale = GetVector3(lines[curLine], 1);
                            curLine++;
                            bw.Write('t');                            
                            bInline = encoding.GetBytes(parentName);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                            bInline = encoding.GetBytes(curMeshName);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                            bw.Write(curTransformPos.x);
                            bw.Write(curTransformPos.y);
                            bw.Write(curTransformPos.z);
                            bw.Write(curTransformRot.x);
                            bw.Write(curTransformRot.y);
                            bw.Write(curTransformRot.z);
                            bw.Write(curTransformRot.w);
                            bw.Write(curTransformScale.x);
                            bw.Write(curTransformScale.y);
                            bw.Write(curTransformScale.z);
                        }
                        else if (kind == "m"){ //Mesh
                            //Sub-mesh gets a new binary Transform with same position and scale
                            if (subMeshCount == 0){
                                subMeshParentName = curMeshName;                                
                            }                            
                            curTransformName = "Mesh" + (subMeshCount + 1).ToString();
                            bw.Write('t'); //Additional Transform per sub-mesh
                            bInline = encoding.GetBytes(subMeshParentName);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                            bInline = encoding.GetBytes(curTransformName);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                            bw.Write(curTransformPos.x);
                            bw.Write(curTransformPos.y);
                            bw.Write(curTransformPos.z);
                            // Identity rotation, written in x, y, z, w order.
                            bw.Write((float)0);bw.Write((float)0);bw.Write((float)0);bw.Write((float)1);
                            bw.Write(curTransformScale.x);
                            bw.Write(curTransformScale.y);
                            bw.Write(curTransformScale.z);
                            subMeshCount++;     

                            // The next three lines hold the vertex, face and material counts.
                            // Int32.Parse uses the current culture and throws on non-numeric text,
                            // and the outer catch then returns false.
                            int numVert = Int32.Parse(lines[curLine]);
                            curLine++;
                            int numFaces = Int32.Parse(lines[curLine]);
                            curLine++;
                            // Only logs the file and mesh; conversion continues with the full
                            // vertex count.
                            if (numVert > 65535) {
                                Log(fn);
                                Log(curMeshName + "->" + curTransformName + "(verts: " + numVert.ToString() + ", tris: " + numFaces.ToString() + ")");
                            }//indices must not exceed 65535 or it must be ushort else rendering will fail
                            int matCnt = Int32.Parse(lines[curLine]);//latest version contains material texture name property
                            curLine++;
                            int[] indices = new int[numFaces * 3];
                            Vector_3[] vt = new Vector_3[numVert];
                            for (int i = 0; i < numVert; i++){
                                // Factor scales each vertex, and then, for version above 0, y and
                                // z are swapped.
                                vt[i] = GetVector3(lines[curLine], Factor);
                                if (fileVersion>0)vt[i] = ToLeftHanded(vt[i]);
                                curLine++;
                            }

                            // Each face line supplies three vertex indices. For version above 0
                            // their order is reversed to keep the winding after the y/z swap, so
                            // "0 1 2" is written as 2, 1, 0. Indices are not compared with
                            // numVert.
                            for (int i = 0; i < numFaces; i++){
                                int[] face = GetFace(lines[curLine]);                                
                                if (fileVersion==0){
                                    indices[i * 3] = face[0];
                                    indices[i * 3 + 1] = face[1];
                                    indices[i * 3 + 2] = face[2];
                                }else {//invert triangle plane for left-handed
                                    indices[i * 3] = face[2];
                                    indices[i * 3 + 1] = face[1];
                                    indices[i * 3 + 2] = face[0];
                                }
                                curLine++;
                            }
                            Vector_4 c0 = new Vector_4(0,0,0,0);
                            Vector_4 c1 = new Vector_4(0,0,0,0);
                            string matName="";
                            float matAlpha=0;
                            // Version 2 and later read four lines: material name, two
                            // four-component colours and an alpha. Earlier versions read one
                            // colour line and copy it into c1, though only c0 is written for them.
                            if (fileVersion >= 2) {
                                matName = lines[curLine];
                                curLine++;
                                c0 = GetVector4(lines[curLine]);
                                curLine++;
                                c1 = GetVector4(lines[curLine]);
                                curLine++;
                                matAlpha = floatParse(lines[curLine]);
                                curLine++;
                            } else {
                                c0 = GetVector4(lines[curLine]);
                                c1 = c0;
                                curLine++;
                            }
                            // Written as 'm', vertex count, triangle count, material count, three
                            // floats per vertex and one int per index. indices.Length / 3 equals
                            // numFaces.
                            bw.Write('m');
                            bw.Write(vt.Length);
                            bw.Write(indices.Length / 3);
                            bw.Write(matCnt);
                            foreach (Vector_3 v in vt){
                                bw.Write(v.x);bw.Write(v.y);bw.Write(v.z);
                            }
                            foreach (int i in indices){
                                bw.Write(i);
                            }

                            // A reader must use the header version to know which material block
                            // follows.
                            if (fileVersion >= 2){//previous versions had no material name character
                                bInline = encoding.GetBytes(matName);
                                bw.Write(bInline.Length);
                                bw.Write(bInline);
                                bw.Write(c0.x); bw.Write(c0.y); bw.Write(c0.z); bw.Write(c0.w);
                                bw.Write(c1.x); bw.Write(c1.y); bw.Write(c1.z); bw.Write(c1.w);
                                bw.Write(matAlpha);
                            } else {
                                bw.Write(c0.x); bw.Write(c0.y); bw.Write(c0.z); bw.Write(c0.w);                                
                            }
                        }
                        else if ((kind == "r") && (fileVersion > 0)) {//Resource property not available in version 0
                            bw.Write('r');
                            string resName= lines[curLine];
                            curLine++;
                            string resType = lines[curLine];//material, animationclip, avatar, texture, environment
                            curLine++;
                            bInline = encoding.GetBytes(resName);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                            bInline = encoding.GetBytes(resType);
                            bw.Write(bInline.Length);
                            bw.Write(bInline);
                        }
                        else{
                            // An unknown tag aborts the whole conversion, leaving buffer
                            // unchanged.
                            Log("Unexpected tag: " + kind);
                            return false;
                        }
                    }
                    bw.Flush();
                    
                    buffer = outStream.ToArray();
                    bw.Close();
                    outStream.Close();
                    // Elapsed milliseconds, taken from the TickCount difference.
                    startTime = Environment.TickCount - startTime;
                    Log(startTime.ToString() + " ms to read file " + fn);
                    return true;
                }else{
                    Log("Wrong header!");
                    return false;
                }
            }
            else{
                Log("File not found!");
                return false;
            }
        }catch (Exception ex){
            UnityEngine.Debug.Log(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Splits on single spaces, so doubled spaces produce empty tokens that fail to parse, and
    /// tokens after the third are ignored. On a parse error it returns the components parsed so
    /// far, with the rest left at 0. Fewer than three tokens gives (0, 0, 0) and a log entry.
    /// </summary>
    private static Vector_3 GetVector3(string line, float Factor){
        Vector_3 v = new Vector_3(0,0,0);
        string[] tmp = line.Split(' ');
        if (tmp.Length >= 3){
            try{
                v.x = floatParse(tmp[0]) * Factor;
                v.y = floatParse(tmp[1]) * Factor;
                v.z = floatParse(tmp[2]) * Factor;
            }
            catch (Exception ex){
                Log(ex.Message);
                return v;
            }
        }
        else{
            Log("GetVector3() - wrong param count: "+tmp.Length+" = "+line);
            for (int i = 0; i < tmp.Length; i++)
            {
                Log(">"+tmp[i]+"<");
            }
        }
        return v;
    }

    /// <summary>
    /// Same rules as GetVector3 without a factor; the default is (0, 0, 0, 0), and on a parse error
    /// each token is logged.
    /// </summary>
    private static Vector_4 GetVector4(string line)
    {
        Vector_4 v = new Vector_4(0, 0, 0, 0);
        string[] tmp = line.Split(' ');
        if (tmp.Length >= 4){
            try{
                v.x = floatParse(tmp[0]);
                v.y = floatParse(tmp[1]);
                v.z = floatParse(tmp[2]);
                v.w = floatParse(tmp[3]);
            }catch (Exception ex){
                Log(ex.Message);
                for (int i = 0; i < tmp.Length; i++)
                {
                    Log(">"+tmp[i]+"<");
                }
                return v;
            }
        }
        else{
            Log("GetVector4() - wrong param count: "+tmp.Length);
        }
        return v;
    }

    /// <summary>
    /// Defaults to the identity (0, 0, 0, 1). A parse error on y, for example, leaves the parsed x,
    /// zero y and z, and w = 1.
    /// </summary>
    private static Vector_4 GetQuaternion(string line)
    {
        Vector_4 v = new Vector_4(0, 0, 0, 1);
        string[] tmp = line.Split(' ');
        if (tmp.Length >= 4){
            try{
                v.x = floatParse(tmp[0]);
                v.y = floatParse(tmp[1]);
                v.z = floatParse(tmp[2]);
                v.w = floatParse(tmp[3]);
            }catch (Exception ex){
                Log(ex.Message);
                return v;
            }
        }else{
            Log("GetQuaternion() - wrong param count: " + tmp.Length);
        }
        return v;
    }

    /// <summary>
    /// Parses the first three integers. A failing token leaves it and the following entries at 0,
    /// so the face then refers to vertex 0.
    /// </summary>
    private static int[] GetFace(string line){
        int[] v = new int[3];
        string[] tmp = line.Split(' ');
        if (tmp.Length >= 3){
            try{
                for (int i = 0; i < 3; i++)
                {
                    v[i] = Int32.Parse(tmp[i]);
                }
            }catch (Exception ex){
                Log(ex.Message);
                return v;
            }
        }else{
            Log("GetFace() - wrong param count: " + tmp.Length);
        }
        return v;
    }

    private static void Log(string msg){
        UnityEngine.Debug.Log(msg);
    }

    /// <summary>
    /// Applied to both the transform positions and the vertices so they stay in the same axis
    /// order.
    /// </summary>
    private static Vector_3 ToLeftHanded(Vector_3 v3){
        return new Vector_3(v3.x, v3.z, v3.y);
    }

    /// <summary>
    /// The invariant culture makes "." the decimal separator on any system locale, so "1,5" throws.
    /// </summary>
    private static float floatParse(string s)
    {
        return System.Single.Parse(s, CultureInfo.InvariantCulture);
    }

}
