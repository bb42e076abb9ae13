/*
 * Runs a BPathFollow along a straight 30-unit spline and checks where it stands and faces and how
 * it wraps. It also checks how triggers seen by a BTriggerListener change its velocity, animation
 * and path, and what companions read from it: audio pitch and visibility by position. The expected
 * values take each frame as 0.02 seconds, so a follower at speed v covers 0.02·v units per frame.
 */
using UnityEngine;
using Xunit;
using static BSplineInterpolator;

public class FollowTests : Scene
{
    static Vector3 Z(float z) => new Vector3(0, 0, z);

    // A straight path along z, 30 units long, and a follower with a rigidbody on it.
    static BPathFollow Follower(GameObject root, out BSpline path, float velocity, BSplineType type = BSplineType.bezier)
    {
        // With these four control points, a bezier position p in 0..1 lies at z = 30·p; for
        // example, 0.5 is z = 15.
        path = Spline(root, type, Z(0), Z(10), Z(20), Z(30));
        var go = Make("Follower", root.transform);
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>();
        var follow = go.AddComponent<BPathFollow>();
        follow.path = path;
        follow.velocity = velocity;
        // Both multipliers at 1 keep the effective speed equal to velocity; GetVelocity applies
        // the multiplier, as 4 × 0.5 = 2 shows below.
        follow.velocityMultiplicator = follow.startVelocityMultiplicator = 1;
        return follow;
    }

    static T Trigger<T>(GameObject root, string tag, Vector3 position) where T : Component
    {
        var go = Make(tag, root.transform, position);
        go.tag = tag;
        // Each trigger is a sphere collider marked isTrigger and found by its tag; the follower's
        // rigidbody is what lets trigger contacts fire.
        go.AddComponent<SphereCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    [Fact]
    public void FollowerMovesAlongThePathFacingItWithItsOffsets()
    {
        var root = Root();
        var follow = Follower(root, out BSpline path, 4);
        follow.velocityMultiplicator = follow.startVelocityMultiplicator = 0.5f;
        follow.leftOffset = 1;
        follow.upOffset = 0.5f;
        root.SetActive(true);

        Frames(50);

        // At speed 4 × 0.5 = 2, 50 frames advance 2 units, and the offsets put the follower 1 unit
        // to the left (-x) and 0.5 units up.
        Near(new Vector3(-1, 0.5f, 2), follow.transform.position, 0.01f);
        Near(Vector3.forward, follow.transform.forward);
        Assert.Equal(2f, follow.GetVelocity());

        follow.currentPos = 0.5f;
        follow.UpdateEditor();
        // UpdateEditor places it at half the length, z = 15, keeping the up offset but not the
        // left one.
        Near(new Vector3(0, 0.5f, 15), follow.transform.position, 0.01f);
    }

    [Fact]
    public void SlowFollowerFacesAlongThePathFromTheStartInPreviewAndKeepsItsHeightWithGravity()
    {
        var root = Root();
        var follow = Follower(root, out _, 0.4f);
        follow.useGravity = true;
        follow.upOffset = 0.3f;
        root.transform.position = new Vector3(10, 0, 0);
        // A turn of 36.87 degrees about y maps the path's +z to the 3-4-5 direction (0.6, 0, 0.8),
        // and the follower must face this way from its first frame.
        root.transform.rotation = Quaternion.Euler(0, 36.87f, 0);
        root.SetActive(true);
        var along = new Vector3(0.6f, 0, 0.8f);

        Frames(1);
        Near(along, follow.transform.forward);
        Frames(24);
        // With gravity on, its height stays at 0 despite upOffset 0.3.
        Assert.Equal(0f, follow.transform.position.y, 4);

        follow.currentPos = 0.5f;
        follow.UpdateEditor();
        // Two UpdateEditor calls at one position must still leave it facing along the path.
        follow.UpdateEditor();
        Near(along, follow.transform.forward);
    }

    [Fact]
    public void FollowerWrapsNearTheEndToStartValueOnEnd()
    {
        var root = Root();
        var follow = Follower(root, out BSpline path, 10);
        follow.startValue = 0.9f;
        follow.startValueOnEnd = 0.25f;
        root.SetActive(true);

        Frames(1);
        // It starts at 0.9 (z = 27), and one frame at speed 10 adds 0.2 units.
        Near(path.interpolator.Interpolate(0.9f).position + Z(0.2f), follow.transform.position, 0.01f);
        Frames(20);
        // Twenty more frames add 4 units and pass the 30-unit end, so the follower resumes at
        // startValueOnEnd, 0.25, not 0.
        Assert.Equal(0.25f, follow.currentPos, 2);
    }

    [Fact]
    public void VelocityMultiplicationIsClampedToItsRange()
    {
        var root = Root();
        var follow = Follower(root, out _, 4);
        root.SetActive(true);

        // One oversized step each way reaches both bounds, so AddVelocityMultiplication clamps
        // instead of rejecting.
        follow.AddVelocityMultiplication(10);
        Assert.Equal(follow.maxVelocityMultiplicator, follow.velocityMultiplicator);
        follow.AddVelocityMultiplication(-10);
        Assert.Equal(follow.minVelocityMultiplicator, follow.velocityMultiplicator);
    }

    [Fact]
    public void GroundNormalsOfSeveralHitsFoldWithTheLaterWeighingMore()
    {
        var root = Root();
        var follow = Follower(root, out _, 4);
        // Folding each normal half-and-half into the running one gives ((20 + -20)/2 + 20)/2 = 10
        // degrees, where a plain mean would give 6.67.
        float[] tilts = { 20, -20, 20 };
        follow.groundRayPoints = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each strip, 1.5 wide, sits under exactly one ray point (x = -2, 0 or 2) and runs the
            // length of the path.
            var ground = Make("Ground", root.transform, new Vector3(2 * i - 2, -1, 15));
            ground.layer = 8;
            ground.transform.rotation = Quaternion.Euler(0, 0, tilts[i]);
            ground.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.2f, 40);
            follow.groundRayPoints[i] = Make("Ray", follow.transform, new Vector3(2 * i - 2, 1, 0));
        }
        follow.groundCollisionMask = 1 << 8;
        root.SetActive(true);

        Frames(10);

        float a = 10 * Mathf.Deg2Rad;
        // A normal tilted 10 degrees about z is (-sin10, cos10, 0).
        Near(new Vector3(-(float)System.Math.Sin(a), (float)System.Math.Cos(a), 0), follow.transform.up);
    }

    [Fact]
    public void SpeedTriggerTweensTheFollowersVelocity()
    {
        var root = Root();
        var follow = Follower(root, out _, 4);
        follow.gameObject.AddComponent<BTriggerListener>().interceptVelocity = true;
        // The trigger sits at the start point, so it is entered at once; addSpeed adds its 6 to
        // the velocity of 4 over 1 second.
        var trigger = Trigger<BVelocityTrigger>(root, "vTrigger", Z(0));
        trigger.addSpeed = true;
        trigger.speed = 6;
        trigger.time = 1;
        root.SetActive(true);

        Frames(26);
        // After 26 frames, about half the second, the velocity is near 7; by 56 frames it has
        // reached 10.
        Assert.Equal(7f, follow.velocity, 1);
        Frames(30);
        Assert.Equal(10f, follow.velocity, 3);
    }

    [Fact]
    public void ListenerIgnoresFilteredTriggersAndTagsItDoesNotIntercept()
    {
        var root = Root();
        var follow = Follower(root, out _, 4);
        // The tag Player and the name Follower match neither trigger's filter, and the listener
        // doesn't intercept animation, so none of the three triggers acts.
        follow.gameObject.tag = "Player";
        var listener = follow.gameObject.AddComponent<BTriggerListener>();
        listener.interceptVelocity = true;
        var byTag = Trigger<BVelocityTrigger>(root, "vTrigger", Z(0));
        byTag.tagFilterActive = true;
        byTag.tagsFilter = new[] { "Enemy" };
        var byName = Trigger<BVelocityTrigger>(root, "vTrigger", Z(0));
        byName.nameFilterActive = true;
        byName.namesFilter = new[] { "Other" };
        var animation = Trigger<BAnimationTrigger>(root, "pAnimationTrigger", Z(0));
        animation.animation = animation.gameObject.AddComponent<Animation>();
        root.SetActive(true);

        Frames(60);

        Assert.Equal(4f, follow.velocity);
        Assert.False(animation.animation.IsPlaying(animation.animationName));
        // Called directly with tag Enemy and name Follower, the tag filter passes but the name
        // filter, which lists only Other, does not.
        Assert.True(byTag.IsInFilter("Enemy", "Follower"));
        Assert.False(byName.IsInFilter("Enemy", "Follower"));
    }

    [Fact]
    public void AnimationTriggerCrossfadesAndReturnsToTheDefaultClip()
    {
        var root = Root();
        var follow = Follower(root, out _, 1);
        follow.gameObject.AddComponent<BTriggerListener>().interceptAnimation = true;
        var trigger = Trigger<BAnimationTrigger>(root, "pAnimationTrigger", Z(0));
        trigger.animationName = "jump";
        var animation = trigger.animation = trigger.gameObject.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "idle", length = 2 };
        animation.AddClip(animation.clip, "idle");
        // idle, the default clip, lasts 2 s and jump lasts 0.5 s, so 26 frames (0.52 s) after jump
        // starts, idle is playing again.
        animation.AddClip(new AnimationClip { length = 0.5f }, "jump");
        root.SetActive(true);

        Frames(1);
        Assert.True(animation.IsPlaying("jump"));
        Frames(26);
        Assert.True(animation.IsPlaying("idle"));
    }

    [Fact]
    public void BridgeTakesTheFollowerOntoTheSecondaryPathAndBack()
    {
        var root = Root();
        var follow = Follower(root, out BSpline primary, 10, BSplineType.catMullRom);
        var listener = follow.gameObject.AddComponent<BTriggerListener>();
        listener.iterceptBridge = listener.interceptAdvisor = true;
        // The secondary path's middle point bulges out to x = 6.
        var secondary = Spline(Make("Secondary", root.transform), BSplineType.catMullRom, Z(0), new Vector3(6, 0, 15), Z(0));
        var bridge = Make("Bridge", root.transform).AddComponent<BSplineBridge>();
        bridge.primaryPath = primary;
        bridge.secondaryPath = secondary;
        bridge.startCollider = Make("start", bridge.transform);
        bridge.endCollider = Make("end", bridge.transform);
        foreach (var end in new[] { bridge.startCollider, bridge.endCollider })
        {
            end.tag = "pBridgeTrigger";
            end.AddComponent<SphereCollider>().isTrigger = true;
        }
        var advisor = Trigger<NGUIBridgeAdvisor>(root, "pBridgeAdvisorTrigger", Z(5));
        advisor.widget = Make("Arrow", root.transform).AddComponent<UISprite>();
        advisor.widget.gameObject.SetActive(false);
        root.SetActive(true);
        // The ends are picked after activation; Setup puts the start collider on node 1 at z = 10
        // and moves the secondary path's node 2 to z = 20, as asserted.
        bridge.startPrimaryNode = primary.nodes[1];
        bridge.endPrimaryNode = primary.nodes[2];
        bridge.Setup();
        secondary.Setup();
        Near(Z(10), bridge.startCollider.transform.position);
        Near(Z(20), secondary.nodes[2].transform.position);

        Frames(25);
        // At speed 10, 25 frames cover 5 units and reach the advisor trigger at z = 5, which shows
        // the arrow.
        Assert.True(advisor.widget.gameObject.activeSelf);
        Frames(50);
        // Ten units later the follower has passed the start collider at z = 10 and is out on the
        // secondary path's bulge, and the arrow is hidden again.
        Assert.False(advisor.widget.gameObject.activeSelf);
        Assert.Same(secondary, follow.path);
        Assert.True(follow.transform.position.x > 4);

        Frames(65);
        Assert.Same(primary, follow.path);
        // A further 65 frames (13 units) bring it back onto the primary path beyond z = 21 and
        // back on its line.
        Assert.True(follow.transform.position.z > 21 && follow.transform.position.x < 0.01f, follow.transform.position.ToString());
    }

    [Fact]
    public void PitchFollowsTheVelocityWithinItsRange()
    {
        var root = Root();
        var follow = Follower(root, out _, 7.5f);
        var audio = follow.gameObject.AddComponent<AudioSource>();
        follow.gameObject.AddComponent<AudioPitchByVelocity>().source = follow.gameObject;
        root.SetActive(true);

        Frames(1);

        Assert.Equal(1.3f, audio.pitch, 3);
    }

    [Fact]
    public void VisibilityOnAClosedPathFollowsTheRangesOfTheFollowerPosition()
    {
        var root = Root();
        // Velocity 0 keeps currentPos wherever it is set here.
        var follow = Follower(root, out BSpline path, 0, BSplineType.catMullRom);
        path._closed = true;
        var visibility = Make("Tree", root.transform).AddComponent<SetVisibilityByFollowPosition>();
        visibility.pathFollower = follow;
        // Start 0.5 with rear 0.1 and front 0.2 covers 0.4 to 0.7: position 0 hides the tree, 0.45
        // shows it and 0.75 hides it again.
        visibility.visibilityRanges.Add(new VisibilityRange { startPosition = 0.5f, frontExtension = 0.2f, rearExtension = 0.1f });
        root.SetActive(true);

        Frames(2);
        Assert.False(visibility.gameObject.activeSelf);
        follow.currentPos = 0.45f;
        Frames(1);
        Assert.True(visibility.gameObject.activeSelf);
        follow.currentPos = 0.75f;
        Frames(1);
        Assert.False(visibility.gameObject.activeSelf);

        // A range across the start of a closed path wraps, as it is drawn.
        visibility.visibilityRanges.Add(new VisibilityRange { startPosition = 0, rearExtension = 0.05f });
        // The rear extension of 0.05 reaches from 0 back to 0.95, so 0.97 shows the tree.
        follow.currentPos = 0.97f;
        Frames(1);
        Assert.True(visibility.gameObject.activeSelf);
    }
}
