/*
 * Checks how BSpline builds its interpolator points for the linear, Catmull-Rom, Bezier and
 * B-spline types, from child nodes or from points given in code. Each child-node test activates
 * the root only after the nodes are set up, and reads positions at path fractions from 0 to 1.
 * Along with the curve shapes, the tests cover closing, adding, inserting, removing and
 * renumbering nodes, cloning and resetting. They also cover run-time updates through checkUpdate
 * and handle mirroring, and the interpolator's nearest-point, interval, stepping and
 * value-wrapping queries.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BSplineInterpolator;

public class SplineTests : Scene
{
    static Vector3 Z(float z) => new Vector3(0, 0, z);

    [Fact]
    public void CatmullRomFromChildNodesPassesThroughTheMiddleNode()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, Z(0), new Vector3(2, 1, 4), new Vector3(5, 0, 6));
        root.SetActive(true);

        // With three Catmull-Rom nodes, node i sits at fraction i/2, so the middle node is at 0.5.
        Near(new Vector3(2, 1, 4), spline.interpolator.Interpolate(0.5f).position);
        Near(new Vector3(5, 0, 6), spline.interpolator.Interpolate(1f).position);
    }

    [Fact]
    public void BezierFromChildNodesLeavesItsFirstNodeForward()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(1), Z(2), Z(3));
        root.SetActive(true);

        // Each Bezier node gets two handle controllers, so four nodes give 4 + 2·3 = 10 points.
        Assert.All(spline.nodes, n => Assert.Equal(2, n.GetComponentsInChildren<BSplineController>().Length));
        Assert.Equal(10, spline.points.Length);
        // Fraction 0.2/3 is t = 0.2 in the first segment; with control values 0, 1, 0, 1 along z,
        // 3·0.64·0.2 + 0.008 = 0.392.
        Near(Z(0.392f), spline.interpolator.Interpolate(0.2f / 3).position);
        Near(Z(1), spline.interpolator.Interpolate(1f / 3).position);

        // Path samples are spaced by distance, not by parameter, so they fall at exact half units
        // even though the curve speeds up and slows down.
        SplinePointPath[] path = spline.GetPointsPath(0.5f, 1000);
        Near(Z(0), path[0].position);
        Near(Z(0.5f), path[1].position);
        Near(Z(1), path[2].position);
    }

    [Fact]
    public void ClosingABezierAddsASegmentBackThroughNodeZerosIncomingHandle()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), new Vector3(4, 0, 4), new Vector3(8, 0, 0));
        root.SetActive(true);
        Assert.Equal(7, spline.points.Length);

        spline.closed = true;

        // Closing adds three points for the last node's outgoing handle, node 0's incoming handle
        // and node 0 again.
        Assert.Equal(10, spline.points.Length);
        Near(spline.nodes[0].GetControlPosition(0), spline.points[8].position);
        Near(Z(0), spline.points[9].position);
    }

    [Fact]
    public void ClosedCatmullRomWrapsThroughEveryNodeBackToTheFirst()
    {
        var root = Root();
        Vector3[] square = { Z(0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), Z(4) };
        var spline = Spline(root, BSplineType.catMullRom, square);
        spline._closed = true;
        root.SetActive(true);

        // For four closed nodes the points are the last node, all four nodes, node 0 again and
        // node 1, so every section has neighbours on both sides.
        Assert.Equal(7, spline.interpolator.points.Length);
        Near(square[3], spline.interpolator.points[0].position);
        Near(square[1], spline.interpolator.points[6].position);
        // Node i sits at i/4, and fraction 1 comes back round to node 0.
        for (int i = 0; i < 4; i++) Near(square[i], spline.interpolator.Interpolate(i / 4f).position);
        Near(square[0], spline.interpolator.Interpolate(1f).position);
    }

    [Fact]
    public void BSplineBlendsFourPointsASectionOverPointsLessThree()
    {
        var root = Root();
        Vector3[] p = { Z(0), new Vector3(3, 0, 2), new Vector3(6, 0, 0), new Vector3(9, 0, 4), new Vector3(12, 0, 0) };
        var spline = Spline(root, BSplineType.bSpline, p);
        root.SetActive(true);
        BSplineInterpolator curve = spline.interpolator;

        // Each section starts at (a + 4b + c)/6 of its first three points; five points give two
        // sections, so the second starts at 0.5.
        Near((p[0] + 4 * p[1] + p[2]) / 6, curve.Interpolate(0f).position);
        Near((p[1] + 4 * p[2] + p[3]) / 6, curve.Interpolate(0.5f).position);
        Near((p[2] + 4 * p[3] + p[4]) / 6, curve.Interpolate(1f).position);
        // At 0.25, halfway through the first section, the uniform cubic weights are 1, 23, 23 and
        // 1 over 48.
        Near((p[0] + 23 * p[1] + 23 * p[2] + p[3]) / 48, curve.Interpolate(0.25f).position);

        Assert.True(spline.GetNodeInterval(0.75f, out BSplineNode[] interval));
        Assert.Equal(new[] { "Node 003", "Node 004" }, interval.Select(n => n.name));
        // The third point carries parameter 0.5, the start of the second section.
        Assert.Equal(0.5f, curve.points[2].pos, 4);

        spline.closed = true;
        // Closed, the five points form five sections of 0.2 each, wrapping so that the first uses
        // p4, p0 and p1.
        Near((p[4] + 4 * p[0] + p[1]) / 6, curve.Interpolate(0f).position);
        Near(curve.Interpolate(0f).position, curve.Interpolate(1f).position);
        Near((p[0] + 4 * p[1] + p[2]) / 6, curve.Interpolate(0.2f).position);
    }

    [Fact]
    public void PointsGivenByCodeBuildAndMoveTheLinearAndCatmullRomPath()
    {
        var spline = Make("Path").AddComponent<BSpline>();
        spline.generatedFromInstance = false;
        spline.type = BSplineType.linear;
        spline.AddPoint(new SplinePoint(Z(0), Vector3.up));
        spline.AddPoint(new SplinePoint(Z(4), Vector3.up));
        spline.AddPoint(new SplinePoint(new Vector3(4, 0, 4), Vector3.up));
        // Linear with two segments puts 0.25 halfway along the first, at z 2.
        Near(Z(2), spline.interpolator.Interpolate(0.25f).position);

        spline.SetLastPoint(new Vector3(0, 0, 8), Vector3.up);
        // After the last point moves to z 8, 0.75 is halfway along the second segment, at z 6.
        Near(Z(6), spline.interpolator.Interpolate(0.75f).position);
        Assert.True(spline.GetSplinePointInterval(1f, out SplinePoint[] last));
        Near(Z(8), last[1].position);

        spline.type = BSplineType.catMullRom;
        // 1.75 matches a Catmull-Rom segment at t = 0.5 whose point before the start repeats the
        // start, using z values 0, 0, 4 and 8.
        Near(Z(1.75f), spline.interpolator.Interpolate(0.25f).position);
        spline.AddPoint(new SplinePoint(new Vector3(5, 0, 8), Vector3.up));
        // With four points, fraction 2/3 lands exactly on the third point.
        Near(Z(8), spline.interpolator.Interpolate(2f / 3).position);
    }

    [Fact]
    public void NodesAddedAtTheEndAtAnIndexOrOnThePathKeepNamesAndOrder()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, Z(0), Z(10));
        root.SetActive(true);

        spline.AddNodeAtLastPosition();
        Assert.Equal("Node 003", spline.nodes[2].name);
        // The new node goes one unit beyond the last node, z 10 to 11, and takes the next
        // three-digit name.
        Near(Z(11), spline.nodes[2].transform.position);

        var added = Make("Extra", spline.transform, new Vector3(5, 0, 20)).AddComponent<BSplineNode>();
        spline.AddNode(added);
        Near(new Vector3(5, 0, 20), spline.interpolator.Interpolate(1f).position);

        var inserted = Make("Inserted", spline.transform, new Vector3(-5, 0, 5)).AddComponent<BSplineNode>();
        // After insertion there are five nodes, so index 1 sits at fraction 0.25.
        spline.AddNodeAtPosition(inserted, 1);
        Assert.Same(inserted, spline.nodes[1]);
        Near(new Vector3(-5, 0, 5), spline.interpolator.Interpolate(0.25f).position);

        var empty = Make("Empty", null, new Vector3(10, 0, 0)).AddComponent<BSpline>();
        empty.transform.rotation = Quaternion.Euler(0, 90, 0);
        empty.AddNodeAtLastPosition();
        // On a spline with no nodes, the first node goes one unit along the spline's forward,
        // which is +x after the 90° turn, and takes that facing.
        Near(new Vector3(11, 0, 0), empty.nodes[0].transform.position);
        Near(new Vector3(1, 0, 0), empty.nodes[0].transform.forward);
    }

    [Fact]
    public void NodeInsertedAtAPathFractionTakesThatPointAndRenumbersTheRest()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, Z(0), new Vector3(4, 0, 10), Z(20));
        root.SetActive(true);
        Vector3 onPath = spline.interpolator.Interpolate(0.25f).position;

        spline.AddNodeAtPosition(0.25f);

        Assert.Equal(new[] { "Node 001", "Node 002", "Node 003", "Node 004" }, spline.nodes.Select(n => n.name));
        // The inserted node takes the path point at 0.25, and the later nodes shift up one index
        // and are renamed in order.
        Near(onPath, spline.nodes[1].transform.position);
        Near(new Vector3(4, 0, 10), spline.nodes[2].transform.position);
        Near(onPath, spline.interpolator.Interpolate(1f / 3).position);

        spline.AddNodeAtLastPosition();
        Vector3 end = spline.nodes[4].transform.position;
        // 0.9 falls in the last interval, so the new node comes before the old end, which moves to
        // index 5.
        spline.AddNodeAtPosition(0.9f);
        Assert.Equal(new[] { "Node 001", "Node 002", "Node 003", "Node 004", "Node 005", "Node 006" }, spline.nodes.Select(n => n.name));
        Near(end, spline.nodes[5].transform.position);
    }

    [Fact]
    public void RemovingANodeRenamesTheRestInOrder()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, Z(0), Z(5), Z(10), Z(15));
        root.SetActive(true);

        spline.RemoveNode(spline.nodes[1]);

        Assert.Equal(new[] { "Node 001", "Node 002", "Node 003" }, spline.nodes.Select(n => n.name));
        Near(Z(10), spline.nodes[1].transform.position);
        // The removed node's object is gone from the children as well as from the node array.
        Assert.Equal(3, spline.GetComponentsInChildren<BSplineNode>().Length);
        Near(Z(10), spline.interpolator.Interpolate(0.5f).position);

        // Without an update the rest are still renumbered in their new order.
        spline.RemoveNode(spline.nodes[0], false);
        Assert.Equal(new[] { "Node 001", "Node 002" }, spline.nodesList.Select(n => n.name));
    }

    [Fact]
    public void CloneCopiesNodesHandlesAndTypeAndResetAllEmptiesTheSpline()
    {
        var root = Root();
        var source = Spline(root, BSplineType.bezier, Z(0), new Vector3(3, 0, 5), Z(10));
        var copy = Make("Copy", root.transform, Z(50)).AddComponent<BSpline>();
        root.SetActive(true);
        source.nodes[1].ctrlNode[1].transform.position = new Vector3(6, 0, 6);
        source.nodes[1].ctrlNode[0].transform.position = new Vector3(0, 0, 4);
        source.closed = true;

        copy.Clone(source);

        Assert.Equal(BSplineType.bezier, copy.type);
        Assert.True(copy.closed);
        Assert.Equal(source.nodes.Select(n => n.name), copy.nodes.Select(n => n.name));
        // The copy's nodes keep their local positions, so its curve is the source curve moved by
        // the copy's own z 50.
        for (float t = 0; t <= 1; t += 0.125f)
            Near(source.interpolator.Interpolate(t).position + Z(50), copy.interpolator.Interpolate(t).position);

        copy.ResetAll();
        // ResetAll leaves nodes null, not empty, and removes the node objects.
        Assert.Null(copy.nodes);
        Assert.Empty(copy.GetComponentsInChildren<BSplineNode>());
    }

    [Fact]
    public void ChangingTypeModeAndClosedRebuildsThePoints()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        root.SetActive(true);
        GameObject handle = spline.nodes[0].ctrlNode[0];

        spline.type = BSplineType.catMullRom;
        // Catmull-Rom uses only the node positions and hides the handles, and Bezier brings them
        // back, giving 3 + 2·2 = 7 points.
        Assert.Equal(3, spline.points.Length);
        Assert.False(handle.activeSelf);

        spline.type = BSplineType.bezier;
        Assert.Equal(7, spline.points.Length);
        Assert.True(handle.activeSelf);

        spline.generatedFromInstance = false;
        // Turning off generation from instances removes the child nodes and clears the points.
        Assert.Empty(spline.GetComponentsInChildren<BSplineNode>());
        Assert.Null(spline.points);
    }

    [Fact]
    public void NodeMovedAtRunTimeWithCheckUpdateChangesThePathNextFrame()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.catMullRom, Z(0), Z(5), Z(10));
        spline.nodes = spline.GetComponentsInChildren<BSplineNode>();
        root.SetActive(true);
        spline.nodes[1].checkUpdate = true;
        // One frame passes before the move, so the node has a baseline to compare against.
        Frames(1);

        spline.nodes[1].transform.position = new Vector3(3, 0, 5);
        Frames(2);
        Near(new Vector3(3, 0, 5), spline.interpolator.Interpolate(0.5f).position);

        spline.nodes[1].checkUpdate = false;
        spline.nodes[1].transform.position = new Vector3(6, 0, 5);
        Frames(2);
        // With checkUpdate off, the move is not picked up and the path keeps the earlier point.
        Near(new Vector3(3, 0, 5), spline.interpolator.Interpolate(0.5f).position);
    }

    [Fact]
    public void MovedHandleMirrorsTheOtherUnlessSeparate()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(5), Z(10));
        root.SetActive(true);
        BSplineNode mirrored = spline.nodes[1], separate = spline.nodes[2];
        mirrored.checkUpdate = separate.checkUpdate = true;
        separate.separate = true;
        Frames(1);

        mirrored.ctrlNode[1].transform.localPosition = new Vector3(1, 0, 2);
        separate.ctrlNode[1].transform.localPosition = new Vector3(1, 0, 2);
        Frames(2);

        // The mirrored node's incoming handle takes the negated offset, while the separate node
        // keeps its default of one unit back.
        Near(new Vector3(-1, 0, -2), mirrored.ctrlNode[0].transform.localPosition);
        Near(new Vector3(0, 0, -1), separate.ctrlNode[0].transform.localPosition);
        // Point 4 is node 1's outgoing handle: node 1 at z 5 plus the local offset (1, 0, 2) gives
        // (1, 0, 7).
        Near(new Vector3(1, 0, 7), spline.points[4].position);
    }

    [Fact]
    public void QueriesFindTheNearestPointTheIntervalAndStepAlongThePath()
    {
        var root = Root();
        var spline = Spline(root, BSplineType.bezier, Z(0), Z(10), Z(20), Z(30));
        root.SetActive(true);
        BSplineInterpolator curve = spline.GetInterpolator();

        SplinePoint nearest = curve.findNearestSplinePoint(new Vector3(3, 0, 12));
        Assert.InRange(nearest.position.z, 11f, 13f);
        // The nearest point is near z 12, about 12/30, or 0.4, of the way along the 30-unit path.
        Assert.InRange(nearest.pos, 0.37f, 0.43f);

        Assert.True(spline.GetNodeInterval(0.5f, out BSplineNode[] interval));
        Assert.Equal(new[] { "Node 002", "Node 003" }, interval.Select(n => n.name));

        float perc = 0;
        bool end = false;
        SplinePoint p = curve.Interpolate(Z(0), ref perc, ref end, 4f, 1000f, 1f, false);
        Near(Z(4), p.position, 0.01f);
        int calls = 1;
        for (; !end && calls < 20; calls++) p = curve.Interpolate(p.position, ref perc, ref end, 4f, 1000f, 1f, false);
        // Steps of 4 units reach 4, 8 and so on up to 28, then stop at the end, z 30, on the
        // eighth call.
        Assert.Equal(8, calls);
        Assert.Equal(1f, perc);
        Near(Z(30), p.position, 0.05f);

        // Steps of 1/64 add up to exactly 1, and a call that starts at 1 is at the end too.
        perc = 0;
        curve.Interpolate(Z(0), ref perc, ref end, 100f, 64f, 1f, false);
        Assert.True(end);
        curve.Interpolate(Z(30), ref perc, ref end, 1f, 64f, 1f, false);
        Assert.True(end);

        // Stepping back with looping off stops at the start.
        perc = 0.5f;
        // The call runs on a task with a five-second limit, so a loop that never returns fails the
        // check instead of hanging.
        Assert.True(System.Threading.Tasks.Task.Run(() => p = curve.Interpolate(Z(15), ref perc, ref end, 100f, 64f, -1f, false)).Wait(5000));
        Assert.Equal(0f, perc);
        Near(Z(0), p.position);
    }

    [Fact]
    public void SafeValueClampsOrLoopsAndSetTypeNamesTheType()
    {
        Assert.Equal(1f, SafeValue(1.3f));
        Assert.Equal(0f, SafeValue(-0.2f));
        // With looping, values wrap into range: 1.3 becomes 0.3 and -0.2 becomes 0.8, while
        // exactly 1 stays 1 rather than wrapping to 0.
        Assert.Equal(0.3f, SafeValue(1.3f, false, true), 4);
        Assert.Equal(0.8f, SafeValue(-0.2f, false, true), 4);
        Assert.Equal(1f, SafeValue(1f, false, true));
        Assert.Equal(1f, SafeValue(1.3f, false, false));
        Assert.Equal(0f, SafeValue(-0.2f, false, false));

        var curve = new BSplineInterpolator();
        // The names differ from the enum values in the case of their first letter and still select
        // the matching type.
        curve.SetType("CatMullRom");
        Assert.Equal(BSplineType.catMullRom, curve.type);
        curve.SetType("Bezier");
        Assert.Equal(BSplineType.bezier, curve.type);
    }
}
