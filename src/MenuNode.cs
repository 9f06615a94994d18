/*
 * Node of the menu tree, holding its children in items, a back link in parent, and display data
 * such as caption, texture and attributes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuNode
{
    public string caption = "";
    public MenuNode parent;
    public List<MenuNode> items = new List<MenuNode>();
    public bool expanded;
	public MenuNodeType nodeType;
    public Texture2D texture;
    public string textureName;
    public int nodeId = -1;
    public int parentId = -1;
    public Dictionary<string, string> attributes = new Dictionary<string, string>();
    public ModelEntry modelEntry = null;
    public bool isOnline = false;
    public bool visible = true;

    private MenuNode() { }
    /// <summary>
    /// Registers itself in the parent's items list and copies the parent's nodeId into parentId, so
    /// the parent needs its final id before children are built; it also overwrites the parent's
    /// isOnline with its own flag, so the last child added decides that value.
    /// </summary>
    public MenuNode(MenuNode parent,
                    string caption,
                    MenuNodeType nodeType,
                    int id,
                    Texture2D tex,
                    string textureName,
                    ModelEntry modelEntry,
                    bool isOnline)
    {
        this.parent = parent;
        if (parent != null) parentId = parent.nodeId;
        this.nodeId = id;
        this.caption = caption;
        this.nodeType = nodeType;
        this.texture = tex;
        this.textureName = textureName;
        this.modelEntry = modelEntry;
        this.isOnline = isOnline;
        if (this.parent != null) {
            this.parent.items.Add(this);
            this.parent.isOnline = isOnline;
        }
    }

} // MenuNode
