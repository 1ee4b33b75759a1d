/*
 * Builds a level's track from the JSON resource named by level.map. The JSON gives the length, a
 * list of elements and a list of props. For each element, the class name is "MapElement" plus its
 * type, and the prefab path is that class's resPathPrefix plus the element's name. The element
 * then reads its own JSON entry. Props are only placed at their x, y and z. Play calls Enter on
 * every element that still exists. Update destroys elements that fall more than 20 units behind
 * the main camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GameWorldMap : MonoBehaviour
{
    //------------------------------------------------------------
    private const float cDestroyDistance = 20f;
    //------------------------------------------------------------
    public float length;
    //------------------------------------------------------------
    public List<MapElement> elements = new List<MapElement>();
    //------------------------------------------------------------
    public static GameWorldMap Create(LevelTemplate level)
    {
        var map = new GameObject("GameWorldMap").AddComponent<GameWorldMap>();
        map.Load(JsonMapper.ToObject(Resources.Load<TextAsset>(level.map).text));
        return map;
    }
    //------------------------------------------------------------
    private void Load(JsonData json)
    {
        length = MapElement.ToFloat(json, "length");
        if (json.ContainsKey("elements"))
        {
            foreach (JsonData item in json["elements"])
            {
                // Type "Walker" resolves to the class MapElementWalker. A name without an assembly
                // is looked up only in the calling assembly and the core library.
                var t = Type.GetType("MapElement" + (string)item["type"]);
                // A temporary instance is created only to read its resPathPrefix.
                var path = ((MapElement)Activator.CreateInstance(t)).resPathPrefix + (string)item["name"];
                var go = YHUtils.Instantiate(path, transform);
                var element = go.GetComponent(t) as MapElement;
                // The prefab's own component is used if it has one; otherwise one is added.
                if (!element) element = (MapElement)go.AddComponent(t);
                element.Serialize(item);
                elements.Add(element);
            }
        }
        if (json.ContainsKey("props"))
        {
            foreach (JsonData item in json["props"])
            {
                var go = YHUtils.Instantiate((string)item["path"], transform);
                go.transform.localPosition = new Vector3(MapElement.ToFloat(item, "x"), MapElement.ToFloat(item, "y"), MapElement.ToFloat(item, "z"));
            }
        }
    }
    //------------------------------------------------------------
    public void Play()
    {
        foreach (var element in elements)
        {
            if (element) element.Enter();
        }
    }
    //------------------------------------------------------------
    void Update()
    {
        var cam = Camera.main;
        if (!cam) return;
        // With the camera at z 100, the cutoff is 80, and elements whose refz is below 80 are
        // removed.
        var z = cam.transform.position.z - cDestroyDistance;
        // The loop runs backwards so that RemoveAt does not skip the next element. Entries that
        // were already destroyed are also removed.
        for (int i = elements.Count - 1; i >= 0; i--)
        {
            var element = elements[i];
            if (element && element.refz >= z) continue;
            if (element) Destroy(element.gameObject);
            elements.RemoveAt(i);
        }
    }
}
