/*
 * Fills each Text with the LNG string at the same index as its key, after refreshing the table
 * with LNG.Init; unequal array lengths log an error and pause instead, and the component always
 * removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeUI : MonoBehaviour {

    public Text[] txt;
    public string[] key;

    void Awake()
    {
        LNG.Init();
        if (txt.Length != key.Length) {
            Debug.LogError("Unbalanced Text and LNG.keys in LocalizeUI for "+this.gameObject.name);
            Debug.Break();
        }
        else {
            for(int i = 0; i < txt.Length; i++) {
                txt[i].text = LNG.Get(key[i], key[i] + " not found!");
            }
        }
        // do it once then remove script
        GameObject.Destroy(this);
    }
	
}
