// Plain stand-in for NGUI's NGUITools and Localization, for running the game's scripts headless.
// Written from the callers in src/, not recalled from the real library.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child object under the parent.</summary>
    public static GameObject AddChild(this GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        Attach(parent, go);
        return go;
    }

    /// <summary>A clone of the prefab, put under the parent.</summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.layer;
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>Sends the message to every active object in the scene; objects without the method are skipped.</summary>
    public static void Broadcast(string funcName, object param)
    {
        foreach (GameObject go in new List<GameObject>(UnityHost.SceneObjects()))
        {
            if (go != null && go.activeInHierarchy)
                go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class Localization
{
    /// <summary>No language tables here: the key is the text.</summary>
    public static string Get(string key)
    {
        return key;
    }
}
