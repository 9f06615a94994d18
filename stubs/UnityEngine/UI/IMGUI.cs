// Stands in for the Unity engine: the immediate-mode GUI (GUI, GUIStyle, GUIContent, GUIUtility, Event) with plain values;
// nothing is drawn. A GUI pass starts when Event.current is set; control IDs count from 1 within a pass.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, Ignore = 11, Used = 12
    }

    public enum FocusType { Keyboard = 1, Passive = 2 }

    public sealed class Event
    {
        static Event s_Current;

        public EventType type;
        public int button;
        public Vector2 mousePosition;

        public Event() { }

        public static Event current
        {
            get { return s_Current; }
            set
            {
                s_Current = value;
                GUIUtility.s_NextControlID = 1;
            }
        }

        // Mouse events go only to the control holding the mouse, while one does.
        public EventType GetTypeForControl(int controlID)
        {
            bool mouse = type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
            if (mouse && GUIUtility.hotControl != 0 && GUIUtility.hotControl != controlID)
                return EventType.Ignore;
            return type;
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public class GUIUtility
    {
        internal static int s_NextControlID = 1;
        static string s_CopyBuffer = "";

        public static int hotControl;

        public static string systemCopyBuffer { get { return s_CopyBuffer; } set { s_CopyBuffer = value ?? ""; } }

        public static int GetControlID(int hint, FocusType focus)
        {
            return s_NextControlID++;
        }
    }

    public class GUIContent
    {
        public string text = "";

        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public float fixedHeight;
        public RectOffset padding = new RectOffset();

        public GUIStyle() { }

        // A style of the current skin by name.
        public static implicit operator GUIStyle(string str)
        {
            GUIStyle style = new GUIStyle();
            style.name = str;
            return style;
        }

        // The fixed height when there is one, else the lines of the content (each as high as the font size,
        // 13 without one) and the vertical padding.
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight != 0f)
                return fixedHeight;
            int lines = content.text == null ? 1 : content.text.Split('\n').Length;
            return lines * (fontSize > 0 ? fontSize : 13) + padding.vertical;
        }
    }

    public class GUI
    {
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }

        public static void Box(Rect position, string text, GUIStyle style) { }

        // A grid of buttons with xCount columns filling position: a mouse press on a cell takes the mouse,
        // its release gives that cell's index; otherwise selected comes back.
        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(0, FocusType.Keyboard);
            Event e = Event.current;
            if (e == null || contents.Length == 0)
                return selected;
            switch (e.GetTypeForControl(id))
            {
                case EventType.MouseDown:
                    if (CellAt(position, contents.Length, xCount, e.mousePosition) != -1)
                    {
                        GUIUtility.hotControl = id;
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        e.Use();
                        int cell = CellAt(position, contents.Length, xCount, e.mousePosition);
                        if (cell != -1)
                            return cell;
                    }
                    break;
            }
            return selected;
        }

        static int CellAt(Rect position, int count, int xCount, Vector2 point)
        {
            if (!position.Contains(point))
                return -1;
            int rows = (count + xCount - 1) / xCount;
            int column = (int)((point.x - position.x) / (position.width / xCount));
            int row = (int)((point.y - position.y) / (position.height / rows));
            int index = row * xCount + column;
            return index < count ? index : -1;
        }
    }
}
