/*
 * Draws the HUD percentage as a radial sprite fill spanning startAngle to endAngle. Setup rotates
 * the sprite once so the fill begins at startAngle.
 */
using UnityEngine;

public class NGUIHUD : BHUD {

    UISprite sprite;
    public float startAngle = -160;
    public float endAngle = 160;
    float lenAngle;



    protected override void Setup()
    {
        sprite = GetComponent<UISprite>();
        sprite.transform.Rotate(Vector3.forward, -startAngle);


        lenAngle = endAngle - startAngle;
    }


    protected override void UpdateGUI()
    {

        float fillAngle = perc * lenAngle;
        // Example: the default span is 320 degrees, so perc 0.5 fills 160 / 360 ≈ 0.44 of the
        // circle.
        float fillamount = fillAngle / 360.0f;

        sprite.fillAmount = fillamount;

    }
}
