/*
 * Builds paths from child nodes and checks the meshes, instances and probe points that the path
 * renderers make from them. Each test sets up a root, one or more renderers and their settings,
 * then activates the root and reads the result. Renderer hangs each renderer under the spline, and
 * MeshOf reads back its mesh. Normal, FacesUp and FacesOut check triangle winding against the
 * expected outward side. Most counts are stated in terms of spline.GetPointsPath at the renderer's
 * spacing, so they follow the sample count rather than fixed numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BSplineInterpolator;

public class MeshTests : Scene
{
    static Vector3 Z(float z) => new Vector3(0, 0, z);

    /// <summary>
    /// Makes a child of the spline named after the renderer type and gives it a MeshRenderer with a
    /// fresh material before adding T, then points T at the spline.
    /// </summary>
    static T Renderer<T>(BSpline spline) where T : BPathRenderBase
    {
        var go = Make(typeof(T).Name, spline.transform);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        var render = go.AddComponent<T>();
        render.spline = spline;
        return render;
    }

    static Mesh MeshOf(Component render) => render.GetComponent<MeshFilter>().sharedMesh;

    // A triangle's normal as its winding gives it.
    static Vector3 Normal(Mesh m, int t)
    {
        // The cross product is not normalised, because callers only test its sign against a
        // direction.
        Vector3 a = m.vertices[m.triangles[3 * t]];
        return Vector3.Cross(m.vertices[m.triangles[3 * t + 1]] - a, m.vertices[m.triangles[3 * t + 2]] - a);
    }

    static void FacesUp(Mesh strip)
    {
        // The paths here lie flat in XZ, so a correctly wound strip triangle has a normal with
        // positive y.
        for (int t = 0; t < strip.triangles.Length / 3; t++) Assert.True(Normal(strip, t).y > 0, $"strip triangle {t}");
    }

    // Away from the middle of the two rings of its segment, eight triangles a segment.
    static void FacesOut(Mesh tube)
    {
        for (int t = 0; t < tube.triangles.Length / 3; t++)
        {
            Vector3 centre = Vector3.zero, middle = Vector3.zero;
            // Each tube segment has eight triangles over two rings of four, so triangle t belongs
            // to segment t/8 and its eight vertices start at 4*(t/8); triangle 9, for example,
            // averages vertices 4 to 11.
            for (int k = 0; k < 8; k++) centre += tube.vertices[4 * (t / 8) + k] / 8;
            for (int k = 0; k < 3; k++) middle += tube.vertices[tube.triangles[3 * t + k]] / 3;
            // A positive dot product means the triangle faces away from its segment's centre, that
            // is, outward.
            Assert.True(Vector3.Dot(Normal(tube, t), middle - centre) > 0, $"tube triangle {t}");
        }
    }

    [Fact]
    public void StripIsBuiltAcrossThePathAndRebuiltOnRequest()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        var strip = Renderer<BPathRender>(spline);
        root.SetActive(true);

        Mesh mesh = MeshOf(strip);
        // The renderer samples the path at spacing 1 and keeps two vertices per sample and two
        // triangles per gap, so 11 samples would give 22 vertices and 20 triangles, or 60 indices.
        int samples = spline.GetPointsPath(1, 1000).Length;
        Assert.Equal(2 * samples, mesh.vertexCount);
        Assert.Equal((2 * samples - 2) * 3, mesh.triangles.Length);
        // The first pair sits 0.6 either side of the path at z 0, and vertex 2 starts the next
        // pair one unit along.
        Near(new Vector3(-0.6f, 0, 0), mesh.vertices[0]);
        Near(new Vector3(0.6f, 0, 0), mesh.vertices[1]);
        Near(new Vector3(-0.6f, 0, 1), mesh.vertices[2]);
        // The v coordinate advances by 1/samples for each sample pair.
        Assert.Equal(1f / samples, mesh.uv[2].y, 5);

        // With updateOnPathChange off, regenerating the path leaves the old mesh in place until
        // GenerateMesh(true) rebuilds it for the longer path.
        strip.updateOnPathChange = false;
        spline.nodes[2].transform.position = new Vector3(0, 0, 20);
        spline.GeneratePath();
        Assert.Same(mesh, MeshOf(strip));
        strip.GenerateMesh(true);
        Assert.Equal(2 * spline.GetPointsPath(1, 1000).Length, MeshOf(strip).vertexCount);
    }

    [Fact]
    public void TubeHasFourCornersASampleAroundTheOffsetPath()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        var tube = Renderer<BPathRenderQuadTube>(spline);
        tube.width = 2;
        tube.height = 1;
        tube.generationPathOffset = new Vector3(1, 2, 0);
        // One on an object with no renderer gets a bare one and still builds.
        var bare = Make("Bare", spline.transform).AddComponent<BPathRenderQuadTube>();
        bare.spline = spline;
        root.SetActive(true);

        Mesh mesh = MeshOf(tube);
        int samples = spline.GetPointsPath(1, 1000).Length;
        // The tube keeps four corners per sample and 8 triangles, or 24 indices, per gap.
        Assert.Equal(4 * samples, mesh.vertexCount);
        Assert.Equal(24 * (samples - 1), mesh.triangles.Length);
        // The corners are offset by (1, 2, 0), so x spans 1 ± 1 for width 2 and y spans 2 ± 0.5
        // for height 1; vertex 7 is the last corner of the second sample, at z 1.
        Near(new Vector3(0, 2.5f, 0), mesh.vertices[0]);
        Near(new Vector3(2, 2.5f, 0), mesh.vertices[1]);
        Near(new Vector3(0, 1.5f, 0), mesh.vertices[2]);
        Near(new Vector3(2, 1.5f, 1), mesh.vertices[7]);
        // The highest index is the last vertex, so every vertex is used and no index runs past the
        // end.
        Assert.Equal(mesh.vertexCount - 1, mesh.triangles.Max());
        Assert.Equal(mesh.vertexCount, MeshOf(bare).vertexCount);
    }

    [Fact]
    public void OpenPathSamplesRunForwardToItsEndWithTheFirstObjectTurnedAlongIt()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, new Vector3(0, 0, -5), new Vector3(6, 0, -5), new Vector3(12.5f, 0, -5));
        var scatter = Renderer<BPathRenderMeshInstance>(spline);
        scatter.prefabs = new[] { Make("Post") };
        var strip = Renderer<BPathRender>(spline);
        var tube = Renderer<BPathRenderQuadTube>(spline);
        foreach (var render in new BPathRenderBase[] { scatter, strip, tube }) render.pointDistance = 3;
        root.SetActive(true);
        foreach (var node in spline.nodes) node.transform.rotation = Quaternion.Euler(0, 90, 0);
        spline.GeneratePath();

        // At spacing 3 on a path 12.5 long, samples fall every 3 units and the end itself is added
        // as a shorter final step.
        float[] xs = { 0, 3, 6, 9, 12, 12.5f };
        Assert.Equal(xs.Length, scatter.objectsList.Count);
        for (int i = 0; i < xs.Length; i++)
        {
            Near(new Vector3(xs[i], 0, -5), scatter.objectsList[i].transform.position, 0.01f);
            // Each placed object faces +x, the direction of travel.
            Near(new Vector3(1, 0, 0), scatter.objectsList[i].transform.forward);
        }
        FacesUp(MeshOf(strip));
        FacesOut(MeshOf(tube));
    }

    [Fact]
    public void ClosedStripAndTubeJoinTheirLastSegmentToTheFirst()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, new Vector3(20, 0, 0), new Vector3(30, 0, 0), new Vector3(30, 0, 10), new Vector3(20, 0, 10));
        // The strip sits on the path's own object and takes its spline from there.
        spline.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        var strip = spline.gameObject.AddComponent<BPathRender>();
        var tube = Renderer<BPathRenderQuadTube>(spline);
        strip.pointDistance = tube.pointDistance = 1.25f;
        root.SetActive(true);
        // A mesh already exists before closing, so the counts below show what closing the spline
        // rebuilds.
        Assert.NotNull(MeshOf(strip));

        spline.closed = true;

        int samples = spline.GetPointsPath(1.25f, 1000).Length;
        Mesh s = MeshOf(strip), t = MeshOf(tube);
        // A closed strip repeats the first pair at the end, which adds 2 vertices and gives one
        // more gap, so there are 2 * samples triangles.
        Assert.Equal(2 * samples + 2, s.vertexCount);
        Assert.Equal(2 * samples * 3, s.triangles.Length);
        Assert.Equal(4 * samples + 4, t.vertexCount);
        Assert.Equal(24 * samples, t.triangles.Length);
        // The tube's extra last ring repeats the first ring's corners, which joins the seam.
        for (int k = 0; k < 4; k++) Near(t.vertices[k], t.vertices[4 * samples + k]);
        Assert.Equal(4 * samples + 3, t.triangles.Max());
        Assert.Equal(2 * samples + 1, s.triangles.Max());
        FacesUp(s);
        FacesOut(t);
    }

    [Fact]
    public void PrefabsArePlacedAtEverySampleAndReplacedOnRegeneration()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        var scatter = Renderer<BPathRenderMeshInstance>(spline);
        scatter.pointDistance = 2;
        scatter.prefabs = new[] { Make("Rock", null, new Vector3(100, 0, 0)), Make("Bush", null, new Vector3(100, 0, 0)) };
        var empty = Renderer<BPathRenderMeshInstance>(spline);
        root.SetActive(true);

        // At spacing 2 on a 10-unit path, instances sit every 2 units; the prefabs' x of 100 does
        // not carry into the placed copies.
        int samples = spline.GetPointsPath(2, 1000).Length;
        Assert.Equal(samples, scatter.transform.GetChildCount());
        Assert.Equal(samples, scatter.objectsList.Count);
        Near(Z(2), scatter.objectsList[1].transform.position);
        // Instances are named "el" with a zero-padded four-digit index.
        Assert.Equal("el 0001", scatter.objectsList[1].name);

        spline.GeneratePath();
        // Regenerating replaces the earlier instances rather than adding to them, and a renderer
        // with no prefabs places nothing.
        Assert.Equal(samples, scatter.objectsList.Count);
        Assert.Equal(samples, scatter.transform.GetChildCount());
        Assert.Equal(0, empty.transform.GetChildCount());
    }

    [Fact]
    public void LightProbePointsAreRaisedAboveThePathEverySphereDistance()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        spline.transform.position = new Vector3(2, 0, 0);
        var projector = Make("Probes", root.transform).AddComponent<BPathLightProbeProjector>();
        projector.path = spline;
        projector.sphereDistance = 2;
        projector.upDistanceFromPath = 1.5f;
        projector.lightProbeGroup = Make("Group", root.transform, new Vector3(0, 0, 3)).AddComponent<LightProbeGroup>();
        root.SetActive(true);

        projector.GetPoints();

        Assert.True(projector.lightPositions.Count >= 5);
        // The first probe point sits 1.5 above the path point at 0.001, in world space, which
        // includes the spline's x offset of 2.
        Near(spline.interpolator.Interpolate(0.001f).position + new Vector3(0, 1.5f, 0), projector.lightPositions[0], 0.01f);
        Assert.Equal(projector.lightPositions.Count, projector.lightProbeGroup.probePositions.Length);
        // Probe positions are stored relative to the group, which sits at z 3, so the world point
        // minus that offset must match.
        Near(projector.lightPositions[4] - Z(3), projector.lightProbeGroup.probePositions[4]);
        for (int i = 1; i < 5; i++)
            Assert.Equal(2f, Vector3.Distance(projector.lightPositions[i - 1], projector.lightPositions[i]), 2);
    }
}
