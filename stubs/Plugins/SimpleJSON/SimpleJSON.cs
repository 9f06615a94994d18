// Stands in for the SimpleJSON plug-in: JSON.Parse and JSONNode (indexers, Count, Value, ToJSON, conversion to string).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// One node of a parsed JSON text: an array, an object (Class), or a value. A value keeps its text;
    /// mIsString tells a quoted string from a bare number, true, false or null. A key or index that
    /// is not there gives a node with no tag, which reads as null.
    /// </summary>
    public class JSONNode
    {
        private JSONBinaryTag mTag;
        private string mValue;
        private bool mIsString;
        private List<JSONNode> mItems = new List<JSONNode>();
        private List<string> mKeys = new List<string>();

        private JSONNode(JSONBinaryTag tag)
        {
            mTag = tag;
        }

        internal static JSONNode Missing()
        {
            return new JSONNode(0);
        }

        internal static JSONNode NewArray()
        {
            return new JSONNode(JSONBinaryTag.Array);
        }

        internal static JSONNode NewClass()
        {
            return new JSONNode(JSONBinaryTag.Class);
        }

        internal static JSONNode NewValue(string value, bool isString)
        {
            JSONNode node = new JSONNode(JSONBinaryTag.Value);
            node.mValue = value;
            node.mIsString = isString;
            return node;
        }

        internal void Add(string key, JSONNode item)
        {
            if (mTag == JSONBinaryTag.Class)
            {
                int idx = mKeys.IndexOf(key);
                if (idx >= 0)
                {
                    mItems[idx] = item;
                    return;
                }
                mKeys.Add(key);
            }
            mItems.Add(item);
        }

        /// <summary> The member of an object by key. </summary>
        public JSONNode this[string key]
        {
            get
            {
                if (mTag == JSONBinaryTag.Class)
                {
                    int idx = mKeys.IndexOf(key);
                    if (idx >= 0)
                    {
                        return mItems[idx];
                    }
                }
                return Missing();
            }
        }

        /// <summary> The element of an array, or the member of an object, by position. </summary>
        public JSONNode this[int index]
        {
            get
            {
                if ((mTag == JSONBinaryTag.Array || mTag == JSONBinaryTag.Class) && index >= 0 && index < mItems.Count)
                {
                    return mItems[index];
                }
                return Missing();
            }
        }

        /// <summary> Number of elements of an array or members of an object; 0 for a value. </summary>
        public int Count
        {
            get { return mItems.Count; }
        }

        /// <summary> The text of a value ("" for a node that is no value). </summary>
        public string Value
        {
            get
            {
                if (mTag == JSONBinaryTag.Value)
                {
                    return mValue;
                }
                return "";
            }
        }

        /// <summary> The node written as JSON text (compact: prefix is the indentation level and adds no layout). </summary>
        public string ToJSON(int prefix)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToJSON(0);
        }

        private void Write(StringBuilder sb)
        {
            switch (mTag)
            {
                case JSONBinaryTag.Array:
                    sb.Append('[');
                    for (int i = 0; i < mItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        mItems[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case JSONBinaryTag.Class:
                    sb.Append('{');
                    for (int i = 0; i < mItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteString(sb, mKeys[i]);
                        sb.Append(':');
                        mItems[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
                case JSONBinaryTag.Value:
                    if (mIsString)
                    {
                        WriteString(sb, mValue);
                    }
                    else
                    {
                        sb.Append(mValue);
                    }
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary> A value reads as its text; a missing member and a JSON null read as null. </summary>
        public static implicit operator string(JSONNode d)
        {
            if (d == null || d.mTag != JSONBinaryTag.Value || (!d.mIsString && d.mValue == "null"))
            {
                return null;
            }
            return d.mValue;
        }
    }

    public static class JSON
    {
        /// <summary> Parses a JSON text into its nodes; malformed text throws a FormatException. </summary>
        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            SkipSpace(aJSON, ref pos);
            JSONNode node = ParseNode(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos < aJSON.Length)
            {
                throw Error("unexpected text after the end", pos);
            }
            return node;
        }

        private static JSONNode ParseNode(string s, ref int pos)
        {
            if (pos >= s.Length)
            {
                throw Error("unexpected end", pos);
            }
            char c = s[pos];
            if (c == '[')
            {
                JSONNode arr = JSONNode.NewArray();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    arr.Add(null, ParseNode(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                    }
                    else if (pos < s.Length && s[pos] == ']')
                    {
                        pos++;
                        return arr;
                    }
                    else
                    {
                        throw Error("',' or ']' expected", pos);
                    }
                }
            }
            if (c == '{')
            {
                JSONNode obj = JSONNode.NewClass();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"')
                    {
                        throw Error("member name expected", pos);
                    }
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':')
                    {
                        throw Error("':' expected", pos);
                    }
                    pos++;
                    SkipSpace(s, ref pos);
                    obj.Add(key, ParseNode(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                    }
                    else if (pos < s.Length && s[pos] == '}')
                    {
                        pos++;
                        return obj;
                    }
                    else
                    {
                        throw Error("',' or '}' expected", pos);
                    }
                }
            }
            if (c == '"')
            {
                return JSONNode.NewValue(ParseString(s, ref pos), true);
            }
            // number, true, false or null: kept as its text
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
            {
                pos++;
            }
            string token = s.Substring(start, pos - start);
            double number;
            if (token == "true" || token == "false" || token == "null" ||
                (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
            {
                return JSONNode.NewValue(token, false);
            }
            throw Error("unexpected character", start);
        }

        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++; // opening quote
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    break;
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                        {
                            throw Error("bad \\u escape", pos);
                        }
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/
                }
            }
            throw Error("unterminated string", pos);
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        private static FormatException Error(string what, int pos)
        {
            return new FormatException("JSON Parse: " + what + " at " + pos);
        }
    }
}
