/*
 * Plain data classes for CAD root and child parts, plus a tree of nested XML data addressed by
 * path. XMLNode is a Hashtable whose values are child XMLNodes, XMLNodeLists of nodes, or strings.
 * The typed getters walk that tree with a '>'-separated path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	class CadRoot {
		public string displayName;
		public string description = "";
		public string dimension = "";
		public string dimensionFormated = "";
		/// <summary>
		/// Units default to millimetres and grams, while the value strings start empty.
		/// </summary>
		public string dimensionUnit = "mm";
		public string weight = "";
		public string weightFormated = "";
		public string weightUnit = "g";
		public string orderNumber = "";

		public int drawCalls;
		public int verts;
		public int tris;

		public Dictionary<string, string> userDefined = new Dictionary<string, string>();
		public bool hasDocuments;
		public string dataType;
		public string isBuyPart;
}

	class CadChild {
		public string displayName;
		public string dataType;
		public string isBuyPart;
		public int drawCalls;
		public int verts;
		public int tris;
		public bool hasDocuments;

		public string description = "";
		public string orderNumber = "";
		public string dimension = "";
		public string dimensionUnit = "mm";
		public string weight = "";
		public string weightUnit = "g";
		public string guid = "";

		public Dictionary<string, string> userDefined = new Dictionary<string, string>();
	}

	public class UserDefinedProperties {
		/// <summary>
		/// Static, so one list is shared by every user in the process.
		/// </summary>
		public static List<string> items = new List<string>();
	}
	
	//classes for managing the creation of nested objects which are read from XML file
	class CadDocument {
		public string drawingFile;
		public string orderNumber;
	}

	public class XMLNode: Hashtable {
		public XMLNodeList GetNodeList( string path ) {
			// Each typed getter casts with as, so a path that ends on another kind of value
			// returns null.
			return this.GetObject(path) as XMLNodeList;
		}

		public XMLNode GetNode( string path ) {
			return GetObject(path) as XMLNode;
		}

		public string GetValue( string path ) {
			return this.GetObject(path) as string;
		}

		private object GetObject( string path ) {
			string[] nodeNames = path.Split('>');
			XMLNode cNode = this;
			XMLNodeList list = null;
			bool isList = false;
			int i;
			object m;
			// After a list key, the next segment is an index: "model>parts>2>name" goes to model,
			// then the parts list, then its third node, and returns name's string. A string met
			// before the last segment gives null.
			for( i = 0; i < nodeNames.Length; i++ ) {
				if( isList ) {
					// int.Parse throws when the segment after a list is not a number, and the list
					// indexer throws when the index is out of range.
					cNode = (XMLNode)(list[int.Parse( nodeNames[i] )]);
					m = cNode;
					isList = false;
				} else {
					m = cNode[nodeNames[i]];
					if( m is System.Collections.ArrayList ) {
						list = (XMLNodeList)m;
						isList = true;
					} else if( m is XMLNode ) {
						cNode = (XMLNode)m;
					} else {
						return i == nodeNames.Length - 1 ? m : null;
					}
				}
			}
			if( isList ) {
				return list;
			} else {
				return cNode;
			}
		}
	}

	public class XMLNodeList: ArrayList {

		/// <summary>
		/// Pop needs a non-empty list, since an empty one makes the index -1.
		/// </summary>
		public XMLNode Pop() {
			XMLNode node = (XMLNode)this[this.Count - 1];
			this.Remove( node );
			return node;
		}

		public int Push( XMLNode item ) {
			this.Add( item );
			return this.Count;
		}
	}
