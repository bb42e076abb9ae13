/*
 * Drives a ThirdPersonCameraTarget rig and a CollisionRay fan in a scene under one root, advanced
 * frame by frame. The rig checks compare its position and its camera's facing against a fixed
 * pose. The fan checks read its per-ray hits and its distances.
 */
using UnityEngine;
using Xunit;

public class CameraTests : Scene
{
    /// <summary>
    /// Target and rig are siblings under the root, with the camera a child of the rig, so
    /// rig.transform.position is the pose and viewCamera.forward is its facing.
    /// </summary>
    static ThirdPersonCameraTarget Rig(GameObject root, out Transform target)
    {
        target = Make("Target", root.transform).transform;
        var rig = Make("Rig", root.transform).AddComponent<ThirdPersonCameraTarget>();
        rig.cameraTarget = target;
        rig.viewCamera = Make("Camera", rig.transform).transform;
        return rig;
    }

    // Behind and above the target at zoom 4 and height 4, turned 60 degrees about its up.
    static Vector3 Pose(Vector3 target) => target + new Vector3(-4 * (float)System.Math.Sqrt(0.75), 4, -2);

    [Fact]
    public void CameraStartsBehindTheTargetAndEasesAfterIt()
    {
        var root = Root();
        var rig = Rig(root, out Transform target);
        root.SetActive(true);

        Frames(1);
        // At zoom 4, height 4 and angle 60 the offset is (-4·sin60, 4, -4·cos60) = (-3.46, 4, -2),
        // and the camera looks back from there at the target.
        Near(Pose(Vector3.zero), rig.transform.position);
        Near((Vector3.zero - Pose(Vector3.zero)).normalized, rig.viewCamera.forward);

        // The target rises to y = 5, yet the expected poses keep y at 0, because lockY is left as
        // it is; the next test turns it off.
        target.position = new Vector3(10, 5, 0);
        Frames(1);
        // After one frame the rig has covered 0.04 of the 10-unit move, which is 0.4 along x; 400
        // frames later it is within 0.01 of the new pose.
        Near(Pose(Vector3.zero) + new Vector3(10, 0, 0) * 0.04f, rig.transform.position);
        Frames(400);
        Near(Pose(new Vector3(10, 0, 0)), rig.transform.position, 0.01f);
        Near((new Vector3(10, 0, 0) - Pose(new Vector3(10, 0, 0))).normalized, rig.viewCamera.forward, 0.01f);
    }

    [Fact]
    public void StaticAndRequestedSetupsSnapToThePoseWhileSmoothRotationTurnsGradually()
    {
        var root = Root();
        var rig = Rig(root, out Transform target);
        rig.lockY = false;
        root.SetActive(true);
        Frames(1);

        target.position = new Vector3(0, 0, 10);
        // The next frame jumps straight to the pose instead of easing, and the target's y now
        // counts because lockY is off.
        rig.SetupCurrentCameraOnUpdate();
        Frames(1);
        Near(Pose(new Vector3(0, 0, 10)), rig.transform.position);

        rig.smoothRotation = true;
        target.position = new Vector3(0, 3, 10);
        Frames(1);
        Quaternion turned = Quaternion.LookRotation(target.position - rig.transform.position);
        // With smoothRotation, one frame only partly turns the camera toward the raised target,
        // leaving it between 1 and 90 degrees off.
        Assert.InRange(Quaternion.Angle(rig.viewCamera.rotation, turned), 1f, 90f);

        rig.staticCamera = true;
        Frames(1);
        Near(Pose(new Vector3(0, 3, 10)), rig.transform.position);

        // Turned about the target's own up, here tilted back 30 degrees.
        rig.zoom = 6;
        rig.height = 3;
        rig.angle = 30;
        target.position = new Vector3(0, 1, 0);
        target.rotation = Quaternion.Euler(-30, 0, 0);
        Frames(1);
        // The offset (-6·sin30, 3, -6·cos30) = (-3, 3, -5.2), tilted -30 degrees about x with the
        // target, becomes (-3, 0, -6). Added to (0, 1, 0), that gives this point.
        Near(new Vector3(-3, 1, -6), rig.transform.position);
    }

    [Fact]
    public void RayFanReportsItsHitsWithinItsLength()
    {
        var root = Root();
        var fan = Make("Car", root.transform).AddComponent<CollisionRay>();
        fan.angles = new float[] { 0, 90, -90 };
        fan.raysLenght = 5;
        fan.collidingMask = 1;
        var wall = Make("Wall", root.transform, new Vector3(0, 0, 3));
        wall.tag = "Wall";
        wall.AddComponent<BoxCollider>();
        var ball = Make("Ball", root.transform, new Vector3(4, 0, 0));
        ball.tag = "Ball";
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<Rigidbody>();
        root.SetActive(true);

        // The unit box's near face is at z = 2.5 and the ball's surface at x = 3.5, both within
        // length 5. The 0 degree ray hits the wall and the 90 degree ray hits the ball, so the
        // nearest distance is 2.5.
        Assert.True(fan.CheckCollisions());
        Assert.Equal(new[] { true, true, false }, fan.hits);
        Assert.Equal(2.5f, fan.GetMinCollisionDistance(), 4);
        Assert.Same(wall, fan.GetColliderGameObjectTag("Wall"));
        Assert.Same(ball, fan.GetRigidBodyGameObjectTag("Ball"));
        // The wall has no rigidbody, so the rigidbody lookup by its tag finds nothing.
        Assert.Null(fan.GetRigidBodyGameObjectTag("Wall"));

        // Turned 180 degrees, the -90 ray now points to +x, so it alone hits the ball.
        fan.transform.rotation = Quaternion.Euler(0, 180, 0);
        Assert.True(fan.CheckCollisions());
        Assert.Equal(new[] { false, false, true }, fan.hits);

        fan.raysLenght = 2;
        // At length 2 the ball at 3.5 is out of reach, and with no hit the minimum reads 999999.9.
        Assert.False(fan.CheckCollisions());
        Assert.Equal(999999.9f, fan.GetMinCollisionDistance());
    }
}
