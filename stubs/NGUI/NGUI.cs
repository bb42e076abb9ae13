// Small working replacement of the NGUI members the toolkit calls: a sprite with a fill amount,
// sized as NGUI 2 widgets are (a unit quad centred on its transform and scaled by it).
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1;
}

public static class NGUIMath
{
    // The sprite's rectangle as bounds in root's local space.
    public static Bounds CalculateRelativeInnerBounds(Transform root, UISprite sprite)
    {
        Transform t = sprite.transform;
        var b = new Bounds(root.InverseTransformPoint(t.position), Vector3.zero);
        for (int i = 0; i < 4; i++)
            b.Encapsulate(root.InverseTransformPoint(t.TransformPoint(new Vector3(i % 2 - 0.5f, i / 2 - 0.5f, 0))));
        return b;
    }
}
