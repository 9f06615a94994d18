// Stands in for the Unity engine: WWWForm (url-encoded fields, or multipart/form-data once binary data is added).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        List<string> m_FieldNames = new List<string>();
        List<byte[]> m_FormData = new List<byte[]>();
        List<string> m_FileNames = new List<string>();
        List<string> m_Types = new List<string>();
        string m_Boundary;
        bool m_ContainsFiles;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            Random random = new Random();
            char[] boundary = new char[40];
            for (int i = 0; i < boundary.Length; i++)
                boundary[i] = chars[random.Next(chars.Length)];
            m_Boundary = new string(boundary);
        }

        public void AddField(string fieldName, string value)
        {
            m_FieldNames.Add(fieldName);
            m_FileNames.Add(null);
            m_FormData.Add(Encoding.UTF8.GetBytes(value));
            m_Types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_ContainsFiles = true;
            m_FieldNames.Add(fieldName);
            m_FileNames.Add(fileName == null ? fieldName + ".dat" : fileName);
            m_FormData.Add(contents);
            m_Types.Add(mimeType == null ? "application/octet-stream" : mimeType);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (m_ContainsFiles)
                    result["Content-Type"] = "multipart/form-data; boundary=\"" + m_Boundary + "\"";
                else
                    result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                if (m_ContainsFiles)
                {
                    for (int i = 0; i < m_FormData.Count; i++)
                    {
                        Write(stream, "--" + m_Boundary + "\r\n");
                        Write(stream, "Content-Type: " + m_Types[i] + "\r\n");
                        // Unlike Unity, which Q-encodes names and file names that are not 7-bit
                        // clean, these are written as given.
                        Write(stream, "Content-disposition: form-data; name=\"" + m_FieldNames[i] + "\"");
                        if (m_FileNames[i] != null)
                            Write(stream, "; filename=\"" + m_FileNames[i] + "\"");
                        Write(stream, "\r\n\r\n");
                        stream.Write(m_FormData[i], 0, m_FormData[i].Length);
                        Write(stream, "\r\n");
                    }
                    Write(stream, "--" + m_Boundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < m_FormData.Count; i++)
                    {
                        if (i > 0)
                            Write(stream, "&");
                        Write(stream, UnityWebRequest.EscapeURL(m_FieldNames[i]) + "=");
                        Write(stream, UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(m_FormData[i])));
                    }
                }
                return stream.ToArray();
            }
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
