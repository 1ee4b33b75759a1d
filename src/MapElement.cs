/*
 * Abstract base for map objects that round-trip through LitJson. ToJson writes the type, the name
 * and the local x/z position, and Serialize reads the name and position back with y forced to 0.
 * Enter marks the element running, and subclasses supply the type and may override the resource
 * prefix and the reference depth.
 */
using UnityEngine;
using LitJson;

public enum MapElementType
{
    Walker
}

public abstract class MapElement : MonoBehaviour
{
    //------------------------------------------------------------
    public bool isRunning { get; protected set; }
    //------------------------------------------------------------
    public abstract MapElementType type { get; }
    //------------------------------------------------------------
    public virtual string resPathPrefix
    {
        get { return "Entities/MapElement/"; }
    }
    //------------------------------------------------------------
    public virtual float refz
    {
        get { return transform.position.z; }
    }
    //------------------------------------------------------------
    public virtual void Enter()
    {
        isRunning = true;
    }
    //------------------------------------------------------------
    public virtual void Serialize(JsonData jsonData)
    {
        name = (string)jsonData["name"];
        transform.localPosition = new Vector3(ToFloat(jsonData, "x"), 0, ToFloat(jsonData, "z"));
    }
    //------------------------------------------------------------
    public virtual JsonData ToJson()
    {
        var jsonData = new JsonData();
        jsonData["type"] = type.ToString();
        jsonData["name"] = name;
        jsonData["x"] = (double)transform.localPosition.x;
        jsonData["z"] = (double)transform.localPosition.z;
        return jsonData;
    }
    //------------------------------------------------------------
    public static float ToFloat(JsonData jsonData, string key)
    {
        // An absent key yields 0. Otherwise the number is read as a double, long or int, whichever
        // way LitJson stored it, so "x": 3 and "x": 3.0 both give 3f.
        if (!jsonData.ContainsKey(key)) return 0;
        var v = jsonData[key];
        return v.IsDouble ? (float)(double)v : v.IsLong ? (long)v : (int)v;
    }
}
