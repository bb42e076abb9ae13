using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene, with the input's statics back at their start.
public abstract class Scene
{
    protected Scene()
    {
        Host.Clear();
        BInput.controlType = BInput.ControlType.mouse;
        Array.Clear(BInput.mouseDown);
    }

    protected static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    // An inactive root with a spline of the given type and one child node per position.
    protected static BSpline Spline(GameObject root, BSplineInterpolator.BSplineType type, params Vector3[] nodes)
    {
        var spline = Make("Path", root.transform).AddComponent<BSpline>();
        spline.type = type;
        for (int i = 0; i < nodes.Length; i++)
            Make("Node " + (i + 1).ToString("000"), spline.transform, nodes[i]).AddComponent<BSplineNode>().spline = spline;
        return spline;
    }

    protected static GameObject Root()
    {
        var root = new GameObject("Root");
        root.SetActive(false);
        return root;
    }

    protected static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) Host.Step(dt);
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
}
