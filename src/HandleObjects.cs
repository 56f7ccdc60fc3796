/*
 * Drags objects with the mouse, only while the session is Playing. Update picks up the object
 * under the cursor on left click, storing its depth and grab offset, and drops it on release.
 * FixedUpdate moves the held Rigidbody toward the cursor, keeps it inside raycast bounds,
 * estimates its velocity and tilts it while the right button is held. The held object, its
 * Rigidbody and its GrabbableObject are shared fields, set together on pickup and cleared together
 * on drop or by RemoveGrabbedObject.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class HandleObjects : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no check, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static HandleObjects instance;

    private Camera mainCamera;
    public LayerMask layerMask;
    public LayerMask boudsLayerMask;

    private GameObject grabbedGameobject = null;
    private Rigidbody grabbedRigidbody = null;

    private GrabbableObject go;

    /// <summary>
    /// Distance from the camera to the raycast hit at pickup. It is reused as the screen-to-world
    /// depth on every physics step, so the object tracks the cursor in one plane.
    /// </summary>
    private float grabbedObjectDepth = 0f;
    private Vector3 grabOffset;
    private Vector3 lastPosition;
    private Vector3 velocity;
    private Vector3 mousePosition;

    public float rotationSpeed = 3f;
    public float snapBackRotSpeed = 5f;
    public float forwardAmount = 1f;
    public float snapBackMovSpeed = 5f;

    public AnimationCurve rotationCurve;

    [SerializeField] private UnityEvent onPickUp;
    [SerializeField] private UnityEvent onDrop;
    [SerializeField] private UnityEvent onPooring;
    [SerializeField] private UnityEvent onPouringEnd;

    public Transform backPosition;
    public Transform forwardPosition;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = UnityEngine.Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (SessionManager.instance.GameState != GameStates.Playing) return;
        // Clicks over UI are ignored so buttons never grab bottles; a held bottle still follows the
        // pointer there and is let go on release.
        if(EventSystem.current.IsPointerOverGameObject() && grabbedGameobject == null) return;

        mousePosition = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            // Only colliders on layerMask within 100 units can be grabbed. The hit object must
            // carry a Rigidbody; its GrabbableObject may be absent, and FixedUpdate then falls
            // back to gaps of 0.01.
            if (Physics.Raycast(mainCamera.ScreenPointToRay( Input.mousePosition ), out RaycastHit hit, 100, layerMask))
            {
                Cursor.visible = false;
                go = hit.transform.gameObject.GetComponent<GrabbableObject>();
                grabbedRigidbody = hit.transform.gameObject.GetComponent<Rigidbody>();
                grabbedRigidbody.useGravity = false;
                // Gravity is off and rotation and Z position are frozen while held, so collisions
                // cannot spin the object or push it out of its plane.
                grabbedRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
                grabbedGameobject = hit.transform.gameObject;
                // The object is moved onto the forwardPosition Z plane first. grabOffset is then
                // measured from this new position, so the first FixedUpdate target keeps the
                // object where it is instead of centring it on the cursor.
                Vector3 pos = new Vector3(grabbedGameobject.transform.position.x, grabbedGameobject.transform.position.y, forwardPosition.position.z);
                grabbedGameobject.transform.position = pos;
                grabbedObjectDepth = Vector3.Distance(mainCamera.transform.position, hit.point);
                Vector3 worldMousePos = mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, grabbedObjectDepth));
                grabOffset = grabbedGameobject.transform.position - worldMousePos;
                lastPosition = grabbedGameobject.transform.position;

                onPickUp?.Invoke();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if(grabbedGameobject != null)
            {
                Cursor.visible = true;
                // The body stays kinematic with no constraints until physics is handed back,
                // either now or after the tween.
                grabbedRigidbody.useGravity = false;
                grabbedRigidbody.isKinematic = true;
                grabbedRigidbody.constraints = RigidbodyConstraints.None;

                // snapBack chooses the path. Inside a SnapperBackker trigger the object is first
                // tweened back to backPosition's Z over 0.25 s; otherwise physics resumes at once.
                // This line needs go to be non-null.
                float forwardAmountTemp = go.snapBack ? forwardAmount : 0;

                Rigidbody tRb = grabbedRigidbody;
                if(forwardAmountTemp > 0)
                {
                    Vector3 pos = new Vector3(grabbedGameobject.transform.position.x, grabbedGameobject.transform.position.y, backPosition.position.z);
                    grabbedGameobject.transform.DOMove(pos, 0.25f).OnComplete(() =>
                    {
                        tRb.useGravity = true;
                        tRb.isKinematic = false;
                        tRb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
                        // The velocity field is read when the tween completes, not at the moment
                        // of release.
                        tRb.linearVelocity = velocity;
                    });
                }
                else
                {
                    tRb.useGravity = true;
                    tRb.isKinematic = false;
                    tRb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
                    tRb.linearVelocity = velocity;
                }


                grabbedGameobject = null;
                grabbedRigidbody = null;

                go = null;

                onDrop?.Invoke();
            }
        }
    }

    // Moving objects with physics
    void FixedUpdate()
    {
        if (SessionManager.instance.GameState != GameStates.Playing) return;

        if (grabbedGameobject != null && grabbedRigidbody != null)
        {
            // The target is the cursor at the stored depth plus the grab offset. It is then
            // limited by up to four raycasts from the object's current position against
            // boudsLayerMask.
            Vector3 targetPosition = mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, grabbedObjectDepth));
            targetPosition += grabOffset;

            // Each hit surface caps the target at its threshold distance. For example, a floor hit
            // at y = 0 with hitBottomThreshold 0.2 turns a target y of -0.5 into 0.2. A side with
            // no hit stays unbounded.
            if (Physics.Raycast(grabbedGameobject.transform.position, Vector3.down, out RaycastHit hitBottom, Mathf.Infinity, boudsLayerMask))
            {
                float hitPoint = hitBottom.point.y;
                float threshold = go != null ? go.hitBottomThreshold : 0.01f;
                targetPosition.y = Mathf.Max(targetPosition.y, hitPoint + threshold);
                Debug.DrawRay(grabbedGameobject.transform.position, Vector3.down * threshold, Color.red);
            }

            if (Physics.Raycast(grabbedGameobject.transform.position, Vector3.up, out RaycastHit hitTop, Mathf.Infinity, boudsLayerMask))
            {
                float hitPoint = hitTop.point.y;
                float threshold = go != null ? go.hitTopThreshold : 0.01f;
                targetPosition.y = Mathf.Min(targetPosition.y, hitPoint - threshold);
                Debug.DrawRay(grabbedGameobject.transform.position, Vector3.up * threshold, Color.red);
            }

            if (Physics.Raycast(grabbedGameobject.transform.position, Vector3.left, out RaycastHit hitLeft, Mathf.Infinity, boudsLayerMask))
            {
                float hitPoint = hitLeft.point.x;
                float threshold = go != null ? go.hitLeftThreshold : 0.01f;
                targetPosition.x = Mathf.Max(targetPosition.x, hitPoint + threshold);
                Debug.DrawRay(grabbedGameobject.transform.position, Vector3.left * threshold, Color.red);
            }

            if (Physics.Raycast(grabbedGameobject.transform.position, Vector3.right, out RaycastHit hitRight, Mathf.Infinity, boudsLayerMask))
            {
                float hitPoint = hitRight.point.x;
                float threshold = go != null ? go.hitRightThreshold : 0.01f;
                targetPosition.x = Mathf.Min(targetPosition.x, hitPoint - threshold);
                Debug.DrawRay(grabbedGameobject.transform.position, Vector3.right * threshold, Color.red);
            }

            grabbedRigidbody.MovePosition(targetPosition);
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so this is the change in
            // transform position per physics step, in units per second.
            velocity = (grabbedGameobject.transform.position - lastPosition) / Time.deltaTime;
            lastPosition = grabbedGameobject.transform.position;

            if (Input.GetMouseButton(1))
            {
                // eulerAngles.z lies in [0, 360), so the curve is sampled over 0 to 2. With z = 90
                // the step is rotationSpeed times rotationCurve at 0.5.
                float rotationAmount = rotationCurve.Evaluate((grabbedRigidbody.rotation.eulerAngles.z / 180));
                float rotSpeed = rotationSpeed * rotationAmount;
                // Both branches tilt toward 180: angles up to 180 grow and clamp at 180, and
                // larger angles shrink and clamp at 180.
                if (grabbedRigidbody.rotation.eulerAngles.z <= 180)
                {
                    grabbedRigidbody.MoveRotation(Quaternion.Euler(0, 0, Mathf.Clamp(grabbedRigidbody.rotation.eulerAngles.z + rotSpeed, 0, 180)));
                }
                else if (grabbedRigidbody.rotation.eulerAngles.z > 180)
                {
                    grabbedRigidbody.MoveRotation(Quaternion.Euler(0, 0, Mathf.Clamp(grabbedRigidbody.rotation.eulerAngles.z - rotSpeed, 180, 360)));
                }

                // Invoked on every physics step while the right button is held; onPouringEnd is
                // invoked on every step otherwise.
                onPooring?.Invoke();
            }
            else
            {
                // Without the right button the angle returns upright. From 358 with
                // snapBackRotSpeed 5, the next step sets 363, which reads back as 3, and the first
                // branch then brings it down to 0.
                if (grabbedRigidbody.rotation.eulerAngles.z <= 180)
                {
                    grabbedRigidbody.MoveRotation(Quaternion.Euler(0, 0, Mathf.Max(grabbedRigidbody.rotation.eulerAngles.z - snapBackRotSpeed, 0)));
                }
                else if (grabbedRigidbody.rotation.eulerAngles.z > 180)
                {
                    grabbedRigidbody.MoveRotation(Quaternion.Euler(0, 0, grabbedRigidbody.rotation.eulerAngles.z + snapBackRotSpeed));
                }

                onPouringEnd?.Invoke();
            }
        }
    }

    public void RemoveGrabbedObject()
    {
        Cursor.visible = true;
        // The cursor is shown even when nothing is held. Unlike the mouse-up path, this one
        // requires a GrabbableObject, leaves isKinematic unchanged and does not invoke onDrop.
        if(grabbedGameobject == null || grabbedRigidbody == null || go == null) return;

        grabbedRigidbody.useGravity = true;
        grabbedRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
        grabbedRigidbody.linearVelocity = velocity;

        float forwardAmountTemp = go.snapBack ? forwardAmount : 0;

        // When snapBack is set, Translate moves the object along its local forward axis by
        // forwardAmount at once, with no tween.
        grabbedGameobject.transform.Translate(Vector3.forward * forwardAmountTemp);
        grabbedGameobject = null;
        grabbedRigidbody = null;

        go = null;
    }
}
