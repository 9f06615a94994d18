/*
 * Builds a menu tree with a fixed root that holds a cloud node and a local node, and keeps a flat
 * globalItems list beside it. The recursive helpers walk the tree through each node's items list,
 * so a node is reachable by them only if it was constructed with a parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuTree
{
    public MenuNode root;
    public MenuNode selected;
    public MenuNode cloud;
    public MenuNode local;

    public List<MenuNode> globalItems = new List<MenuNode>();
    public List<MenuNode> items = new List<MenuNode>();

    /// <summary>
    /// Fixed ids of the three built-in nodes; NodeById returns the first match in depth-first
    /// order, so other nodes need different ids to be found.
    /// </summary>
    public const int ROOT = 0;
    public const int CLOUD = 1;
    public const int LOCAL = 2;

    public MenuTree(Texture2D folderTexture)
    {
        root = null;
        selected = null;
        globalItems.Clear();
        items.Clear();
        LNG.Init();

        if (root == null) {
            root = new MenuNode(null, "root", MenuNodeType.structure, ROOT, null, "<folder>", null, false);
            root.expanded = true;
            // Building cloud with isOnline true and then local with false leaves root.isOnline
            // false, since each child constructor overwrites it.
            cloud = new MenuNode(root, "Cloud", MenuNodeType.structure, CLOUD, folderTexture, "<folder>", null, true);
            local = new MenuNode(root, LNG.Get("MNU_OFFLINE", "Local"), MenuNodeType.structure, LOCAL, folderTexture, "<folder>", null, false);
            globalItems.Add(root);
            globalItems.Add(cloud);
            globalItems.Add(local);
            selected = root;
        }
    }

    /// <summary>
    /// Appends only to globalItems; the node is linked into the tree solely through the parent
    /// given to its constructor.
    /// </summary>
    public void Add(MenuNode newNode)
    {
        globalItems.Add(newNode);
    }

    public MenuNode NodeById(MenuNode parent, int id)
    {
        if (parent.nodeId == id)
            return parent;
        MenuNode n = null;
        for (int i = 0; i < parent.items.Count; i++) {
            n = this.NodeById(parent.items[i], id);
            if (n != null)
                return n;
        }
        return null;
    }

    public void DumpNodesAll(MenuNode parent, string path)
    {
        Debug.Log(path);
        for (int i = 0; i < parent.items.Count; i++) {
            DumpNodesAll(parent.items[i], path + parent.items[i].caption + "/");
        }
    }

    /// <summary>
    /// Matches by textureName across the whole subtree, so one texture replaces the one on every
    /// node named alike, for example every "&lt;folder&gt;" node including root.
    /// </summary>
    public void ApplyTextureOnNodes(MenuNode parent, Texture2D tex, string texName)
    {
        if (parent.textureName == texName)
            parent.texture = tex;
        for (int i = 0; i < parent.items.Count; i++) {
            ApplyTextureOnNodes(parent.items[i], tex, texName);
        }
    }

    public void DumpSelected()
    {
        Debug.Log("id=" + selected.nodeId + " ,parent=" + selected.parentId + ", caption=" + selected.caption);
        if (selected.items.Count > 0) {
            for (int i = 0; i < selected.items.Count; i++)
                Debug.Log("  child=" + selected.items[i].caption + ", nodeType=" + selected.items[i].nodeType);
        }
    }
} // MenuTree
