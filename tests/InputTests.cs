/*
 * Feeds simulated mouse buttons, touches and screen sizes through BInput and checks the finger
 * events it raises and the controls built on them. Those controls are a button, two joystick
 * kinds, a slider in both orientations, a gauge, the controller registry and a path drawn onto the
 * ground. The helpers Press, MoveTo and Release set the mouse or a button and then advance one
 * frame, so each step is seen by exactly one update.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// An orthographic camera at z = -10 looking along +z on an 800 x 600 screen: world (0, 0) is
// pixel (400, 300) and one world unit is 60 pixels.
public class InputTests : Scene
{
    /// <summary>
    /// For example, Px(-3, 0) = (220, 300) and Px(0.2, 0.2) = (412, 312).
    /// </summary>
    static Vector2 Px(float x, float y) => new Vector2(400 + 60 * x, 300 + 60 * y);

    static Camera Cam(GameObject root) => Make("Camera", root.transform, new Vector3(0, 0, -10)).AddComponent<Camera>();

    static GameObject WithInput(out Camera camera)
    {
        var root = Root();
        Make("Input", root.transform).AddComponent<BInput>();
        camera = Cam(root);
        return root;
    }

    static void Press(Vector2 at, string button = "Fire1")
    {
        Input.mousePosition = at;
        Input.SetButton(button, true);
        Frames(1);
    }

    static void MoveTo(Vector2 at)
    {
        Input.mousePosition = at;
        Frames(1);
    }

    static void Release(string button = "Fire1")
    {
        Input.SetButton(button, false);
        Frames(1);
    }

    static GameObject Box(string name, Transform parent, Vector3 position, int layer = 0)
    {
        var go = Make(name, parent, position);
        go.layer = layer;
        go.AddComponent<BoxCollider>();
        return go;
    }

    [Fact]
    public void MouseButtonsAndTouchesBecomeFingerEventsAndResizesAreReported()
    {
        WithInput(out _).SetActive(true);
        var log = new List<string>();
        // The events are static, so the handlers are removed in finally; otherwise they would keep
        // firing in later tests.
        BInput.BInputDownEventHandler down = (i, p) => log.Add($"down {i} {p}");
        BInput.BInputMoveEventHandler move = (i, p, d) => log.Add($"move {i} {p} {d}");
        BInput.BInputUpEventHandler up = (i, p, t) => log.Add($"up {i} {p} {t:F2}");
        BInput.BInputScreenResizeEventHandler resize = s => log.Add($"resize {s}");
        BInput.OnFingerDown += down;
        BInput.OnFingerMove += move;
        BInput.OnFingerUp += up;
        BInput.OnScreenResize += resize;
        try
        {
            // Fire3 reports as finger 2.
            Press(new Vector2(100, 100), "Fire3");
            MoveTo(new Vector2(120, 90));
            // Down at frame 1 and up 10 frames later give the 0.20 s held time, and the move event
            // carries the delta (20, -10).
            Frames(8);
            Release("Fire3");
            BInput.controlType = BInput.ControlType.touch;
            Input.SetTouches(new Touch { fingerId = 4, position = new Vector2(5, 6), phase = TouchPhase.Began });
            Frames(1);
            Input.SetTouches(new Touch { fingerId = 4, position = new Vector2(7, 6), deltaPosition = new Vector2(2, 0), phase = TouchPhase.Moved });
            Frames(1);
            // The up time 0.50 equals this touch's deltaTime, not the two frames since it began.
            Input.SetTouches(new Touch { fingerId = 4, position = new Vector2(7, 6), deltaTime = 0.5f, phase = TouchPhase.Ended });
            // Changing only the width raises one resize event with the full new size.
            Screen.width = 1024;
            Frames(1);
        }
        finally
        {
            BInput.OnFingerDown -= down;
            BInput.OnFingerMove -= move;
            BInput.OnFingerUp -= up;
            BInput.OnScreenResize -= resize;
        }

        Assert.Equal(new[] {
            "down 2 (100.00, 100.00)", "move 2 (120.00, 90.00) (20.00, -10.00)", "up 2 (120.00, 90.00) 0.20",
            "down 4 (5.00, 6.00)", "move 4 (7.00, 6.00) (2.00, 0.00)", "up 4 (7.00, 6.00) 0.50", "resize (1024.00, 600.00)" }, log);
    }

    [Fact]
    public void ButtonReportsPressAndReleaseWithTheFingerOnlyOverItself()
    {
        var root = WithInput(out Camera camera);
        var button = Box("Button", root.transform, Vector3.zero, 5).AddComponent<BButton>();
        button.camera2D = camera;
        button.currentCollider = button.collider;
        button.layerMask = 1 << 5;
        button.ID = "jump";
        root.SetActive(true);
        var log = new List<string>();
        button.OnPress += (f, p, id) => log.Add($"press {f} {id}");
        button.OnRelease += (f, p, id) => log.Add($"release {f} {id}");

        // Fire2 is finger 1. Its press at (0.2, 0.2), inside the unit box, is reported. Finger 0
        // pressing while the button is held is not. Finger 1's release and second press are
        // reported, but after it slides off to x = 3, neither its release nor finger 0's is.
        Press(Px(0.2f, 0.2f), "Fire2");
        Press(Px(0, 0));
        Release("Fire2");
        Press(Px(0, 0), "Fire2");
        MoveTo(Px(3, 0));
        Release("Fire2");
        Release();

        Assert.Equal(new[] { "press 1 jump", "release 1 jump", "press 1 jump" }, log);
    }

    [Theory]
    [InlineData(typeof(NGUIJoystick))]
    [InlineData(typeof(TK2DJoystick))]
    public void JoystickGrabsAFingerInItsAreaAndSetsTheAxesFromTheDrag(System.Type type)
    {
        var root = WithInput(out Camera camera);
        // dynamic lets one body set the same-named members of both joystick types; the assignment
        // to BJoystick below converts it at run time.
        dynamic stick = Make("Stick", root.transform).AddComponent(type);
        stick.camera2D = camera;
        stick.instanceName = "move";
        // Normalized (0, 0, 0.5, 1) is the left half of the 800 x 600 screen, where Px(-3, 0)
        // falls.
        stick.areaToActivate = new Rect(0, 0, 0.5f, 1);
        stick.background = Make("Background", root.transform);
        GameObject knob = stick.joystick = Make("Knob", root.transform);
        stick.joystickCollider = knob.AddComponent<SphereCollider>();
        stick.layerMask = (LayerMask)1;
        root.SetActive(true);
        BJoystick joystick = stick;
        // The knob stays hidden until a press in the area brings it to the press point.
        Assert.False(knob.activeSelf);

        Press(Px(-3, 0));
        Assert.True(knob.activeSelf);
        Near(new Vector3(-3, 0, 0), knob.transform.position);
        MoveTo(Px(-2.75f, 0.25f));
        // A drag of 0.25 world units on each axis reads 0.5, so 0.5 units is full deflection.
        Assert.Equal(0.5f, joystick.AxisX, 3);
        Assert.Equal(0.5f, joystick.AxisY, 3);

        joystick.lockYAxis = true;
        MoveTo(Px(-2.5f, 0.4f));
        // With lockYAxis, a 0.5-unit x drag reads 1 and the y part is dropped.
        Assert.Equal(1f, joystick.AxisX, 3);
        Assert.Equal(0f, joystick.AxisY, 3);

        Release();
        Assert.Equal(0f, joystick.AxisX);
        Assert.False(knob.activeSelf);

        Press(Px(-3, 0));
        MoveTo(Px(-1, 0));
        Assert.Equal(0f, joystick.AxisX);
        Release();
    }

    [Fact]
    public void JoystickIgnoresTouchesOutsideItsAreaAndASecondFinger()
    {
        var root = WithInput(out Camera camera);
        var rest = Make("Knob", root.transform, new Vector3(-3, 0, 0));
        var stick = Make("Stick", root.transform).AddComponent<NGUIJoystick>();
        stick.camera2D = camera;
        stick.areaToActivate = new Rect(0, 0, 0.5f, 1);
        // With appearOnTouch off, the knob rests visible at (-3, 0, 0).
        stick.appearOnTouch = false;
        stick.background = Make("Background", root.transform);
        stick.joystick = rest;
        stick.joystickCollider = rest.AddComponent<SphereCollider>();
        stick.layerMask = 1;
        root.SetActive(true);
        BInput.controlType = BInput.ControlType.touch;

        // Px(3, 0) lies in the right half, outside the area, so dragging there moves nothing.
        Input.SetTouches(new Touch { fingerId = 0, position = Px(3, 0), phase = TouchPhase.Began });
        Frames(1);
        Input.SetTouches(new Touch { fingerId = 0, position = Px(3.25f, 0), phase = TouchPhase.Moved });
        Frames(1);
        Assert.Equal(0f, stick.AxisX);

        // Both fingers begin on the knob in the same frame and finger 1 takes it: its -0.25 drag
        // gives -0.5, while finger 2's +0.3 move is ignored even though finger 2 comes first in
        // the next frame's list.
        Input.SetTouches(new Touch { fingerId = 1, position = Px(-3, 0), phase = TouchPhase.Began },
            new Touch { fingerId = 2, position = Px(-3.1f, 0), phase = TouchPhase.Began });
        Frames(1);
        Input.SetTouches(new Touch { fingerId = 2, position = Px(-2.8f, 0), phase = TouchPhase.Moved },
            new Touch { fingerId = 1, position = Px(-3.25f, 0), phase = TouchPhase.Moved });
        Frames(1);
        Assert.Equal(-0.5f, stick.AxisX, 3);

        // Cancelling the owning finger returns the knob to rest and zeroes the axis, and a new
        // finger can grab it again.
        Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Canceled });
        Frames(1);
        Near(new Vector3(-3, 0, 0), rest.transform.position);
        Assert.True(rest.activeSelf);
        Assert.Equal(0f, stick.AxisX);

        Input.SetTouches(new Touch { fingerId = 3, position = Px(-3, 0), phase = TouchPhase.Began });
        Frames(1);
        Input.SetTouches(new Touch { fingerId = 3, position = Px(-2.75f, 0), phase = TouchPhase.Moved });
        Frames(1);
        Assert.Equal(0.5f, stick.AxisX, 3);
    }

    static NGUIVSlider Slider(GameObject root, Camera camera, bool vertical)
    {
        var slider = Make("Slider", root.transform).AddComponent<NGUIVSlider>();
        slider.camera2D = camera;
        slider.instanceName = "throttle";
        slider.vertical = vertical;
        slider.bar = Make("Bar", slider.transform);
        // The bar is 4 long along the slide axis and the slide is 0.5, leaving 3.5 of travel.
        slider.bar.transform.localScale = vertical ? new Vector3(0.5f, 4, 1) : new Vector3(4, 0.5f, 1);
        slider.bar.AddComponent<UISprite>();
        slider.slide = Box("Slide", slider.transform, Vector3.zero, 3);
        slider.slide.transform.localScale = vertical ? new Vector3(1, 0.5f, 1) : new Vector3(0.5f, 1, 1);
        slider.slide.AddComponent<UISprite>();
        slider.slideCollider = slider.slide.GetComponent<Collider>();
        slider.layerMask = 1 << 3;
        return slider;
    }

    [Fact]
    public void VerticalSliderAwayFromTheOriginFollowsTheDragAndReturnsToZero()
    {
        var root = WithInput(out Camera camera);
        var slider = Slider(root, camera, true);
        slider.transform.position = new Vector3(3, 1, 0);
        root.SetActive(true);
        Frames(1);
        Assert.Equal(4f, slider.barDimension);
        // The values fit -10 + 60·f, with f the place along the full 4-unit bar, while the slide
        // moves over the 3.5-unit travel. Value 0 is f = 1/6, so the slide starts at -2 + 0.25 +
        // 3.5/6.
        Assert.Equal(-2 + 0.25f + 3.5f / 6, slider.slide.transform.localPosition.y, 4);

        // The slider sits at y = 1, so a press at y = -0.2 gives f = 0.8/4 = 0.2 and value 2,
        // which the slider tweens to over 15 frames.
        Press(Px(3, -0.2f));
        Frames(15);
        Assert.Equal(2f, slider.currentValue, 3);

        // At y = 2, f = 0.75 and the value is 35 at once; x plays no part.
        MoveTo(Px(4, 2));
        Assert.Equal(35f, slider.currentValue, 3);
        Assert.Equal(-2 + 0.25f + 0.75f * 3.5f, slider.slide.transform.localPosition.y, 4);

        Release();
        Frames(15);
        Assert.Equal(0f, slider.currentValue);

        // A drag on the frame after the press stops the tween to the pressed value.
        Press(Px(3, -0.2f));
        MoveTo(Px(3, 2));
        Frames(15);
        Assert.Equal(35f, slider.currentValue, 3);
    }

    [Fact]
    public void HorizontalSliderInRangeModeTakesTouchesNearItsBarAndMeasuresAgainOnResize()
    {
        var root = WithInput(out Camera camera);
        var slider = Slider(root, camera, false);
        slider.type = BVSlider.BSliderType.OnRange;
        slider.returnToZeroOnRelease = false;
        root.SetActive(true);

        // In range mode, x = 3.6 lies beyond the bar's end at 2 and the press is ignored, though y
        // = 3 is accepted for the next press.
        Press(Px(3.6f, 3));
        Frames(15);
        Assert.Equal(0f, slider.currentValue);
        Release();

        Press(Px(-1, 3));
        Frames(15);
        // x = -1 gives f = 0.25 and value 5; x = 2.8 lies past the end and clamps to 50.
        Assert.Equal(5f, slider.currentValue, 3);
        MoveTo(Px(2.8f, 1));
        Assert.Equal(50f, slider.currentValue);
        Release();

        slider.bar.transform.localScale = new Vector3(6, 0.5f, 1);
        // The screen size change makes the slider measure its bar again, now 6 long.
        Screen.height = 700;
        Frames(1);
        Assert.Equal(6f, slider.barDimension);
    }

    [Fact]
    public void GaugeFillsItsSpriteOverItsAngleSpan()
    {
        var root = Root();
        var gauge = Make("Gauge", root.transform).AddComponent<UISprite>();
        gauge.gameObject.AddComponent<NGUIHUD>();
        root.SetActive(true);

        gauge.GetComponent<NGUIHUD>().SetValue(8000);

        // 8000 maps to 160 degrees: fill 160/360 and a z rotation of 160.
        Assert.Equal(160f / 360, gauge.fillAmount, 4);
        Assert.Equal(160f, gauge.transform.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public void ControllersRegisterUnderTheirNameUntilDestroyed()
    {
        var root = Root();
        var hud = Make("Gauge", root.transform).AddComponent<UISprite>().gameObject.AddComponent<NGUIHUD>();
        var later = Make("Gauge", root.transform).AddComponent<UISprite>().gameObject.AddComponent<NGUIHUD>();
        // Both register under speed on activation and the second holds the name; destroying the
        // first leaves it in place, and destroying the second empties the name.
        hud.instanceName = later.instanceName = "speed";
        root.SetActive(true);

        Assert.Same(later, BInputController.GetController("speed"));
        Assert.Null(BInputController.GetController("rpm"));
        Object.DestroyImmediate(hud.gameObject);
        Assert.Same(later, BInputController.GetController("speed"));
        Object.DestroyImmediate(later.gameObject);
        Assert.Null(BInputController.GetController("speed"));
    }

    [Fact]
    public void DrawingAPathStartsOnItsOwnColliderAndAddsOrSlidesGroundPoints()
    {
        var root = Root();
        Make("Input", root.transform).AddComponent<BInput>();
        var camera = Cam(root);
        // Looking straight down, screen x and y map to world x and z, so Px(a, b) aims at (a, 0,
        // b) on the ground.
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // The ground's top is at y = 0, and the pen's sphere is the only collider on targetMask.
        var ground = Box("Ground", root.transform, new Vector3(0, -0.5f, 0), 9);
        ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        var spline = Make("Path", root.transform).AddComponent<BSpline>();
        var pen = Make("Pen", root.transform, new Vector3(0, 0.5f, 0));
        pen.layer = 10;
        pen.AddComponent<SphereCollider>();
        var generator = pen.AddComponent<BUserInputBSplineGenerator>();
        generator.viewCamera = camera;
        generator.spline = spline;
        generator.targetMask = 1 << 10;
        generator.worldCollisionMask = 1 << 9;
        root.SetActive(true);
        spline.generatedFromInstance = false;

        // A drag that starts away from the pen adds no points.
        Press(Px(3, 3));
        MoveTo(Px(4, 3));
        Assert.Empty(spline.pointsList);

        Release();
        Press(Px(0, 0));
        MoveTo(Px(0, 1));
        MoveTo(Px(0, 2));
        // Ground points sit 0.1 above the surface. After the moves to z = 1 and z = 2, the path
        // holds the pen's point and (0, 0.1, 2).
        Assert.Equal(2, spline.pointsList.Count);
        Near(new Vector3(0, 0.1f, 2), spline.pointsList[1].position);
        MoveTo(Px(0, 5));
        MoveTo(Px(1, 5));
        Release();
        MoveTo(Px(5, 5));

        // The move to z = 5 adds a third point and the move to x = 1 slides it there; moves after
        // the release change nothing.
        Assert.Equal(3, spline.pointsList.Count);
        Near(new Vector3(0, 0.5f, 0), spline.pointsList[0].position);
        Near(new Vector3(1, 0.1f, 5), spline.interpolator.Interpolate(1f).position, 0.01f);
    }

    [Fact]
    public void RectContainsPointCountsItsEdgesAsInside()
    {
        // Normalized (0.5, 0, 0.5, 1) is pixels x 400 to 800 and y 0 to 600 here. Both edges count
        // as inside, and points a tenth of a pixel beyond do not.
        var rect = new Rect(0.5f, 0, 0.5f, 1);
        foreach (var inside in new[] { new Vector2(400, 0), new Vector2(800, 600) })
        {
            Vector2 p = inside;
            Assert.True(Utility.RectContainsPoint(ref rect, ref p));
        }
        foreach (var outside in new[] { new Vector2(399.9f, 10), new Vector2(500, 600.1f), new Vector2(500, -0.1f) })
        {
            Vector2 p = outside;
            Assert.False(Utility.RectContainsPoint(ref rect, ref p));
        }
    }
}
