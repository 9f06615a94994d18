/*
 * Draws a label that, on a right click inside it, opens a one-column selection grid over itself.
 * The grid writes the highlighted row into listEntry, and a left click anywhere resets listEntry
 * to -1. The call returns true only on the pass where a mouse-up closes the open list. Open state
 * and selection live in the caller's ref variables, so the caller must keep them between GUI
 * passes.
 */
using System;
using UnityEngine;

public class Popup {
    static int popupListHash = "PopupList".GetHashCode(); 

    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle) {
        return List(position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle);
    }

    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle) { 
        int controlID = GUIUtility.GetControlID(popupListHash, FocusType.Passive);
        bool done = false;

        switch (Event.current.GetTypeForControl(controlID)) { 
            case EventType.MouseDown: 
                if ( Event.current.button == 1 ){
                    if ( position.Contains(Event.current.mousePosition))
                    {
                        GUIUtility.hotControl = controlID;
                        showList = true;
                    }
                } else if ( Event.current.button == 0 ){
                    listEntry = -1;
                }
                break;
            case EventType.MouseUp:
                if (showList) { 
                    done = true; 
                }
                break;
        }

        GUI.Label(position, buttonContent, buttonStyle);

        if (showList) { 
            // Needs at least one entry because row height comes from the first item, so three
            // entries 20 px tall give a 60 px list laid over the label.
            Rect listRect = new Rect(position.x, position.y, position.width, listStyle.CalcHeight(listContent[0], 1.0f) * listContent.Length);
            GUI.Box(listRect, "", boxStyle); 
            listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);    
        }

        if (done){
            showList = false;
        }

        return done;
    }
}
