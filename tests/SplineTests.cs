using UnityEngine;
using Xunit;
using static BSplineInterpolator;

public class SplineTests : Scene
{
    [Fact]
    public void CatmullRomFromChildNodesPassesThroughTheMiddleNode()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, new Vector3(0, 0, 0), new Vector3(2, 1, 4), new Vector3(5, 0, 6));
        root.SetActive(true);

        Near(new Vector3(2, 1, 4), spline.interpolator.Interpolate(0.5f).position);
        Near(new Vector3(5, 0, 6), spline.interpolator.Interpolate(1f).position);
    }
}
