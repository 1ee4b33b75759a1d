// Stand-in for the maker's framework helpers YHUtils (written from the game's callers).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class YHUtils
{
    public static GameObject Instantiate(string path, Transform parent = null)
    {
        GameObject prefab = Load(path);
        if (prefab == null) return null;
        Transform p = prefab.transform;
        return AddChild(UnityEngine.Object.Instantiate(prefab), parent, p.localPosition, p.localRotation, p.localScale);
    }

    public static GameObject Instantiate(string path, Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
    {
        GameObject prefab = Load(path);
        return prefab == null ? null : AddChild(UnityEngine.Object.Instantiate(prefab), parent, localPos, localRot, localScale);
    }

    static GameObject Load(string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null) Debug.LogError("[YHUtils] prefab not found: " + path);
        return prefab;
    }

    public static GameObject AddChild(GameObject go, Transform parent) { return AddChild(go, parent, Vector3.zero, Quaternion.identity, Vector3.one); }

    public static GameObject AddChild(GameObject go, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        Transform t = go.transform;
        t.SetParent(parent, false);
        t.localPosition = pos;
        t.localRotation = rot;
        t.localScale = scale;
        return go;
    }

    public static GameObject FindGameObjectByName(GameObject root, string name)
    {
        Transform t = root.transform;
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).name == name) return t.GetChild(i).gameObject;
        return null;
    }

    // Breadth first, so a direct child wins over a deeper namesake; inactive objects included.
    public static GameObject FindGameObjectByNameInAllChildren(GameObject root, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(root.transform);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.name == name) return c.gameObject;
                queue.Enqueue(c);
            }
        }
        return null;
    }

    public static T FindComponent<T>(GameObject root, string name) where T : Component
    {
        GameObject go = FindGameObjectByNameInAllChildren(root, name);
        if (go == null) return null;
        T c = go.GetComponent<T>();
        return c == null ? null : c;
    }

    public static int NameToLayer(params string[] names)
    {
        int mask = 0;
        foreach (string n in names) mask |= 1 << (int)(YHPhysicsLayerMask)Enum.Parse(typeof(YHPhysicsLayerMask), n);
        return mask;
    }
}
