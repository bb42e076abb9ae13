/*
 * Static screen-space helpers used by the input widgets. They test points against normalized rects
 * or projected collider bounds, raycast for one specific collider, and measure a collider's
 * projected radius.
 */
using UnityEngine;

public class Utility
{

    static public bool RectContainsPoint(ref Rect rect, ref Vector2 point)
    {


        
        // The rect is in 0..1 screen fractions; for example, (0,0,0.5,1) on a 1920-wide screen
        // accepts x up to 960. Points on an edge count as inside.
        Vector2 min = new Vector2(rect.xMin * Screen.width , rect.yMin * Screen.height);

        if (point.x < min.x || point.y < min.y)
        {
            return false;
        }


        Vector2 max = new Vector2(rect.xMax * Screen.width, rect.yMax * Screen.height);
		
        if (point.x > max.x || point.y > max.y)
        {
            return false;
        }

        return true;

    }


    static public bool ColliderContainsPoint(Camera camera, Collider collider, ref Vector2 point)
    {


        // Only the two bounds corners are projected, so the test uses an axis-aligned screen box.
        Vector2 min = camera.WorldToScreenPoint(collider.bounds.min);
        if (point.x < min.x || point.y < min.y)
        {
            return false;
        }


        Vector2 max = camera.WorldToScreenPoint(collider.bounds.max);
        if (point.x > max.x || point.y > max.y)
        {
            return false;
        }

        return true;

    }


    static public bool ColliderRayCastCollision(Camera camera, Collider collider, ref LayerMask layerMask, ref Vector2 fingerPos)
    {

        Ray r = camera.ScreenPointToRay(fingerPos);
        RaycastHit rayInfo;

        
        

        if ( Physics.Raycast(r, out rayInfo, Mathf.Infinity, layerMask) )
        {

            // Only the nearest hit counts, so another collider on the mask in front of the target
            // makes the result false.
            if (rayInfo.collider == collider)
            {
                return true;
            }

        }

        Debug.DrawRay(r.origin, r.direction, Color.red, 4);
        return false;

    }



    static public float GetColliderRadius(Camera camera, Collider collider)
    {

        Vector3 min = camera.WorldToScreenPoint(collider.bounds.min);
        Vector3 max = camera.WorldToScreenPoint(collider.bounds.max);

        float w = Mathf.Abs(max.x - min.x);
        float h = Mathf.Abs(max.y - min.y);
        float radius = Mathf.Max(w, h) / 2.0f;

        return radius;
    }



}
