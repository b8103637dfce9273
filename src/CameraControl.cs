/*
 * Moves the camera in response to player input and scripted pans, and keeps it inside the level
 * bounds. Each Update runs in a fixed order: an eased pan or free inertia, then velocity drag,
 * then edge-scroll and key input, then eased zoom, and finally a clamp to the visible bounds.
 * Pointer drags move the camera directly, and the drag velocity from the last frame becomes the
 * inertia when the drag is released. Scroll input only retargets the zoom tween. All timing uses
 * unscaled time, so camera motion ignores the game's time scale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UI;
using Random = UnityEngine.Random;

public class CameraControl : PeriodicBehavior, IDragHandler, IPointerDownHandler, IEndDragHandler {

    [Tooltip("How close the mouse must be to the screen edge to automatically scroll.")]
    public float ScreenEdgeBuffer = 10f;

    [Tooltip("Speed to scroll at when the mouse is near the edge of the screen.")]
    public float ScreenEdgeSpeed = 2f;

    [Tooltip("Speed to scroll at when a directional key is pressed.")]
    public float DirectionKeysSpeed = 2f;

    [Tooltip("Camera Z position range.")]
    public Range1D ZoomRange = new Range1D(-30f, -2f);

    [Tooltip("Drag ratio applied to the camera velocity per second when dragging is not active.")]
    public float CameraLinearDrag = 2f;

    /// <summary>
    /// OnDrag writes this field. Update then moves it into m_lastFrameDragVelocity and resets it to
    /// zero each frame, so a drag that pauses before release throws no inertia.
    /// </summary>
    private Vector2 m_lastDragVelocity;
    private Vector2 m_lastFrameDragVelocity;
    /// <summary>
    /// Inertia in world units per second. It is set on drag release, cleared on pointer down and
    /// decayed by CameraLinearDrag each frame.
    /// </summary>
    private Vector2 m_cameraVelocity;

    [SerializeField]
    private GameObject m_fallbackCollider;

    private Vector2 m_cameraPanStart;
    private Vector2 m_cameraPanTarget;
    private float m_cameraPanDuration;
    /// <summary>
    /// A value of 1 or more means no pan is running. FocusOn resets it to 0 and BreakLerp forces it
    /// back to 1.
    /// </summary>
    private float m_cameraPanProgress = 1f;

    private float m_cameraZoomLerpProgress = 1f;
    public float ZoomInputScale = 0.5f;
    public float CameraZoomDuration = 0.2f;
    private float m_cameraZoomLerpStart;
    private float m_cameraZoomLerpTarget;

    private Camera m_camera;

    /// <summary>
    /// Single active instance. OnDestroy clears it only if it still points to this object, so a
    /// newer camera's registration survives.
    /// </summary>
    public static CameraControl Instance { get; private set; }

    /// <summary>
    /// Player input is blocked only by a scripted pan. Inertia and zoom do not block it.
    /// </summary>
    public bool AllowPlayerControl {
        get {
            return m_cameraPanProgress >= 1f;
        }
    }

    protected override void Awake() {
        base.Awake();
        Instance = this;
        m_camera = GetComponent<Camera>();
        // The zoom target starts at the camera's current depth, so the first scroll steps from
        // where the camera actually is.
        m_cameraZoomLerpTarget = m_camera.transform.position.z;
    }

    protected override void Start() {
        base.Start();
        if(m_fallbackCollider) {
            // Scroll events over the fallback collider also zoom the camera, through the proxy's
            // event.
            GameObjectUtility.GetOrAddComponent<ScrollHandlerProxy>(m_fallbackCollider).OnScrollEvent += OnFallbackScroll;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(Instance == this) {
            Instance = null;
        }
    }

    protected override void Update() {
        base.Update();

        if(m_cameraPanProgress < 1f) {
            // Progress advances by the fraction of the pan duration that has elapsed. With a 0.5 s
            // pan and a 0.016 s frame, it grows by 0.032 per frame, reaching the target in about
            // 31 frames. A duration of 1 is passed to the ease, so progress is already normalised.
            m_cameraPanProgress += Time.unscaledDeltaTime / m_cameraPanDuration;
            Vector3 p = Tween.EaseOutQuad(m_cameraPanProgress, m_cameraPanStart, m_cameraPanTarget, 1f);
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        } else {
            // Inertia applies only when no pan is running, so a pan overrides any leftover fling.
            transform.position += (Vector3) m_cameraVelocity * Time.unscaledDeltaTime;
        }
        // Exponential-style decay: with drag 2 at 60 fps, about 3.3% of the velocity is lost each
        // frame. The decay also runs during pans.
        m_cameraVelocity -= m_cameraVelocity * CameraLinearDrag * Time.unscaledDeltaTime;

        m_lastFrameDragVelocity = m_lastDragVelocity;
        m_lastDragVelocity = Vector2.zero;

        UpdatePlayerControl();

        if(m_cameraZoomLerpProgress < 1f) {
            m_cameraZoomLerpProgress += Time.unscaledDeltaTime / CameraZoomDuration;
            float z = Tween.EaseOutQuad(m_cameraZoomLerpProgress, m_cameraZoomLerpStart, m_cameraZoomLerpTarget, 1f);
            Vector3 pos = m_camera.transform.position;
            pos.z = z;
            m_camera.transform.position = pos;
        }

        // The clamp runs last, so drags, inertia, pans and edge scrolling all end inside
        // InGameManager's VisibleBounds. Z is not clamped here because NotifyScroll limits the
        // zoom target.
        ClampInBounds();
    }

    private void OnFallbackScroll(ScrollHandlerProxy sender, PointerEventData args) {
        NotifyScroll(args);
    }

    public void NotifyScroll(PointerEventData args) {
        // The new target builds on the previous target, not the current depth, so quick scrolls
        // accumulate. With a target of -10, a scroll of 2 and a scale of 0.5, the target becomes
        // -9, clamped to ZoomRange.
        m_cameraZoomLerpTarget = Mathf.Clamp(m_cameraZoomLerpTarget + args.scrollDelta.y * ZoomInputScale, ZoomRange.Min, ZoomRange.Max);
        // Each scroll restarts the tween from the current depth, so the zoom never jumps.
        m_cameraZoomLerpStart = m_camera.transform.position.z;
        m_cameraZoomLerpProgress = 0f;
    }

    private void UpdatePlayerControl() {
        // Edge scrolling is suppressed during a pan, but the keys below are not, because they
        // break the pan.
        if(m_cameraPanProgress >= 1f) {
            Vector2 posMouse = Input.mousePosition;
            // The left and bottom edges take precedence over the right and top edges. A mouse
            // outside the window, with a negative or at-least-screen-size coordinate, never
            // triggers edge scrolling.
            if(posMouse.x >= 0f && posMouse.x <= ScreenEdgeBuffer) {
                transform.position -= new Vector3(ScreenEdgeSpeed * Time.unscaledDeltaTime, 0f, 0f);
            } else if(posMouse.x < Screen.width && posMouse.x >= Screen.width - ScreenEdgeBuffer) {
                transform.position += new Vector3(ScreenEdgeSpeed * Time.unscaledDeltaTime, 0f, 0f);
            }
            if(posMouse.y >= 0f && posMouse.y <= ScreenEdgeBuffer) {
                transform.position -= new Vector3(0f, ScreenEdgeSpeed * Time.unscaledDeltaTime, 0f);
            } else if(posMouse.y < Screen.height && posMouse.y >= Screen.height - ScreenEdgeBuffer) {
                transform.position += new Vector3(0f, ScreenEdgeSpeed * Time.unscaledDeltaTime, 0f);
            }
        }

        float axisH = Input.GetAxisRaw("Horizontal");
        float axisV = Input.GetAxisRaw("Vertical");
        if(axisH != 0f || axisV != 0f) {
            BreakLerp();
            // The raw axes are -1, 0 or 1 per key, so diagonal movement is faster than straight
            // movement by the vector's length.
            transform.position += new Vector3(axisH, axisV) * (DirectionKeysSpeed * Time.unscaledDeltaTime);
        }
    }

    private void ClampInBounds() {
        Rect visibleBounds = InGameManager.Instance.VisibleBounds;
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x, visibleBounds.xMin, visibleBounds.xMax);
        pos.y = Mathf.Clamp(pos.y, visibleBounds.yMin, visibleBounds.yMax);
        transform.position = pos;
    }

    public void OnDrag(PointerEventData eventData) {
        Camera camera = InGameManager.Instance.MainCamera;
        // The world distance of the screen delta is found by projecting the screen origin and the
        // delta as points and taking the difference. Negating that difference moves the camera
        // opposite the pointer, so the scene follows the cursor.
        Vector3 prevPos = CameraUtility.ScreenToWorldPoint2D(camera, Vector2.zero);
        Vector3 newPos = CameraUtility.ScreenToWorldPoint2D(camera, eventData.delta);
        Vector3 translate = prevPos - newPos;
        translate.z = 0f;
        transform.position += translate;
        // Stored as a per-second velocity so OnEndDrag can reuse it as inertia.
        m_lastDragVelocity = translate / Time.unscaledDeltaTime;

        BreakLerp();
    }

    /// <summary>
    /// Starts an eased pan from the current position. The target's Z is ignored because Update
    /// keeps the camera's own depth.
    /// </summary>
    public void FocusOn(Vector3 position, float time = 0.5f) {
        m_cameraPanProgress = 0f;
        m_cameraPanStart = transform.position;
        m_cameraPanTarget = position;
        m_cameraPanDuration = time;
    }

    private void BreakLerp() {
        m_cameraPanProgress = 1f;
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Touching the view stops any ongoing fling immediately.
        m_cameraVelocity = Vector2.zero;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // Uses the previous frame's drag velocity because Update has already cleared the current
        // frame's value by this point.
        m_cameraVelocity = m_lastFrameDragVelocity;
    }
}
