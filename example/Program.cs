/*
 * Builds every object and component while the root is inactive, so no Awake or OnEnable runs until
 * all fields are set. It then activates the root and runs 250 frames, printing the follower's
 * state once each simulated second. The follower carries the Rigidbody that the physics needs
 * before the trigger sphere will send OnTriggerEnter.
 */
using UnityEngine;

// The host's part: lays out one scene as a user would in the editor, under an inactive root that
// is then activated as a loaded scene starts, steps frames of 1/50 s and prints what the scripts
// computed.
class Program
{
    static GameObject Make(string name, Transform parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static void Main()
    {
        var root = new GameObject("Scene");
        root.SetActive(false);

        var path = Make("Path", root.transform, Vector3.zero).AddComponent<BSpline>();
        path.type = BSplineInterpolator.BSplineType.bezier;
        float[] xs = { 0, 0, 5, 5 };
        for (int i = 0; i < xs.Length; i++)
            Make("Node " + (i + 1).ToString("000"), path.transform, new Vector3(xs[i], 0, i * 10))
                .AddComponent<BSplineNode>().spline = path;
        var strip = Make("Strip", path.transform, Vector3.zero);
        strip.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        strip.AddComponent<BPathRender>().spline = path;

        var follower = Make("Follower", root.transform, Vector3.zero);
        follower.AddComponent<Rigidbody>();
        follower.AddComponent<SphereCollider>();
        var audio = follower.AddComponent<AudioSource>();
        var follow = follower.AddComponent<BPathFollow>();
        follow.path = path;
        follow.velocity = 4;
        follower.AddComponent<BTriggerListener>().interceptVelocity = true;
        follower.AddComponent<AudioPitchByVelocity>().source = follower;

        var trigger = Make("Speed trigger", root.transform, new Vector3(0, 0, 6));
        trigger.tag = "vTrigger";
        // Both spheres keep the default radius of 0.5, so the trigger fires once the follower's
        // centre comes within 1 unit of (0, 0, 6).
        trigger.AddComponent<SphereCollider>().isTrigger = true;
        trigger.AddComponent<BVelocityTrigger>().speed = 20;

        root.SetActive(true);
        // No MeshFilter is added here, so this line needs one to be on Strip by the time
        // activation has run Awake and OnEnable.
        System.Console.WriteLine("strip vertices: " + strip.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        for (int frame = 1; frame <= 250; frame++)
        {
            Host.Step(1 / 50f);
            // Prints at frames 50 to 250, giving one line per simulated second from 1 s to 5 s.
            if (frame % 50 == 0)
                System.Console.WriteLine($"{frame / 50} s: position {follower.transform.position}, velocity {follow.velocity:F2}" +
                    $" (effective {follow.GetVelocity():F2}), pitch {audio.pitch:F3}");
        }
    }
}
