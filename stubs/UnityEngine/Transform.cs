// Stand-in for the Unity engine's Transform and RectTransform (written from the callers, not the engine's code).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component
{
    Transform mParent;
    internal readonly List<Transform> children = new();
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;
    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
    public Transform parent { get => mParent; set => SetParent(value, true); }
    public Transform root => mParent == null ? this : mParent.root;
    public int childCount => children.Count;
    public Transform GetChild(int i) => children[i];
    public Transform Find(string n) => n.Split('/').Aggregate(this, (t, s) => t?.children.FirstOrDefault(c => c.name == s));
    public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.mParent) if (t == p) return true; return false; }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, mParent) || p != null && p.IsChildOf(this)) return;
        Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
        bool was = gameObject.activeInHierarchy;
        Detach();
        mParent = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = wp; rotation = wr;
            var s = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
        }
        PlayerLoop.Changed(gameObject, was);
    }
    internal void Detach() { mParent?.children.Remove(this); mParent = null; }
    public Vector3 position { get => mParent == null ? lp : mParent.TransformPoint(lp); set => lp = mParent == null ? value : mParent.InverseTransformPoint(value); }
    public Quaternion rotation { get => mParent == null ? lr : mParent.rotation * lr; set => lr = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => mParent == null ? ls : Vector3.Scale(mParent.lossyScale, ls);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    static float Div(float a, float b) => b == 0 ? 0 : a / b;
    public Vector3 TransformPoint(Vector3 p) { var q = lr * Vector3.Scale(ls, p) + lp; return mParent == null ? q : mParent.TransformPoint(q); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (mParent != null) p = mParent.InverseTransformPoint(p);
        var q = Quaternion.Inverse(lr) * (p - lp);
        return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
    }
    public Vector3 TransformDirection(Vector3 d) => rotation * d;
    public void LookAt(Transform t) => LookAt(t.position, Vector3.up);
    public void LookAt(Transform t, Vector3 worldUp) => LookAt(t.position, worldUp);
    public void LookAt(Vector3 p) => LookAt(p, Vector3.up);
    public void LookAt(Vector3 p, Vector3 worldUp) { var d = p - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp); }
}

/// <summary>
/// RectTransform here holds only sizeDelta, while Unity's also has anchors, pivot and
/// anchoredPosition.
/// </summary>
public class RectTransform : Transform { public Vector2 sizeDelta; }
