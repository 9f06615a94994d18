// Stands in for the Unity engine: Font, CharacterInfo, TextGenerator and UIVertex, with plain metrics
// (nothing is rasterised: every character is available and advances half the font size; a line is the font size high).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CharacterInfo
    {
        internal int m_Advance;

        public int advance { get { return m_Advance; } set { m_Advance = value; } }
        public int maxX { get { return m_Advance; } }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public sealed class Font : Object
    {
        int m_FontSize = 16;

        public Font() { }

        internal static int Advance(int size)
        {
            return Mathf.RoundToInt(size * 0.5f);
        }

        public void RequestCharactersInTexture(string characters) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            return GetCharacterInfo(ch, out info, 0);
        }

        // Size 0 means the font's own size.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo();
            info.advance = Advance(size == 0 ? m_FontSize : size);
            return true;
        }
    }

    // Holds the vertices of one text: four per character (upper left, upper right, lower right, lower left),
    // the characters of a line side by side from x = 0, lines downwards from y = 0.
    public sealed class TextGenerator
    {
        List<UIVertex> m_Vertices = new List<UIVertex>();

        internal void Populate(string text, int fontSize, Color color)
        {
            m_Vertices.Clear();
            int advance = Font.Advance(fontSize);
            float x = 0f;
            float y = 0f;
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    x = 0f;
                    y -= fontSize;
                }
                float right = c == '\n' ? x : x + advance;
                AddVertex(x, y, color);
                AddVertex(right, y, color);
                AddVertex(right, y - fontSize, color);
                AddVertex(x, y - fontSize, color);
                x = right;
            }
        }

        void AddVertex(float x, float y, Color color)
        {
            UIVertex vertex = new UIVertex();
            vertex.position = new Vector3(x, y, 0f);
            vertex.color = color;
            m_Vertices.Add(vertex);
        }

        public UIVertex[] GetVerticesArray() { return m_Vertices.ToArray(); }
    }
}
