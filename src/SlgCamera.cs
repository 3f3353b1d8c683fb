using UnityEngine;
using EasyMobile;
#if UNITY_EDITOR
using UnityEditor;
#endif
[RequireComponent(typeof(PinchRecognizer))]
[RequireComponent(typeof(TwistRecognizer))]
[RequireComponent(typeof(DragRecognizer))]
public class SlgCamera : MonoBehaviour
{
    public delegate void PanEventHandler(TBPan source, Vector3 move);
    /// <summary>  
    /// 摄像机可以移动的范围，防止移动出地图外  
    /// </summary>  
    public BoxCollider moveArea;
    /// <summary>  
    /// 摄像机兴移动时的最大最小高度  
    /// </summary>  
    public bool limitMap = true;
    /// <summary>  
    /// 摄像机拉近拉远时的速度  
    /// </summary>  
    public float zoomSpeed = 1.0f;
    /// <summary>  
    /// 摄像机移动的速度  
    /// </summary>  
    public float moveSpeed = 1.0f;

    /// <summary>  
    /// 摄像机旋转的速度  
    /// </summary>  
    public float twistSpeed = 1.0f;
    /// <summary>  
    /// 摄像机是否有旋转的操作  
    /// </summary>  
    public bool useTwist;


    private Transform m_Transform;
    private Vector3 idealPos;

    private DragGesture dragGesture;
    private Camera _camera;
    void Awake()
    {
        m_Transform = transform;
        _camera = gameObject.GetComponent<Camera>();
    }

    void Start()
    {
        transform.position = ConstrainToMoveArea(transform.position);
    }

    public event PanEventHandler OnPan;

    /// <summary>  
    /// 处理各种手势的操作  
    /// </summary>  
    void OnPinch(PinchGesture gesture)
    {
        if (gesture != null)
        {
            m_Transform.position += zoomSpeed * gesture.Delta * transform.forward;

            transform.position = ConstrainToMoveArea(transform.position);
        }
    }

    void OnDrag(DragGesture gesture)
    {
        dragGesture = gesture.State == GestureRecognitionState.Ended ? null : gesture;
        if (dragGesture != null)
        {
            Vector3 move = new Vector3(-dragGesture.DeltaMove.x, 0, -dragGesture.DeltaMove.y);
            move *= moveSpeed;
            move *= Time.deltaTime;
            move = Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0)) * move;
            move = m_Transform.InverseTransformDirection(move);
            m_Transform.Translate(move, Space.World);
            transform.position = ConstrainToMoveArea(transform.position);

        }
    }

    void OnTwoDrag(DragGesture gesture)
    {
        if (gesture != null)
        {
            if (gesture.DeltaMove.x < 0.00f)
            {
                if (gesture.DeltaMove.y < 0.00f)
                {
                    Debug.Log("---move down----");
                }
            }
            else if (gesture.DeltaMove.x > 0.00f)
            {
                if (gesture.DeltaMove.y > 0.00f)
                {
                    Debug.Log("---move up----");
                }
            }
        }
    }

    void OnTwist(TwistGesture gesture)
    {
        if (useTwist)
        {
            Quaternion rotation = Quaternion.AngleAxis(twistSpeed * gesture.DeltaRotation, Vector3.up);
            m_Transform.rotation = rotation * transform.rotation;
        }
    }

    public Vector3 ConstrainToMoveArea(Vector3 p)
    {
        if (limitMap && moveArea)
        {
            Vector3 min = moveArea.bounds.min;
            Vector3 max = moveArea.bounds.max;

            p.x = Mathf.Clamp(p.x, min.x, max.x);
            p.y = Mathf.Clamp(p.y, min.y, max.y);
            p.z = Mathf.Clamp(p.z, min.z, max.z);
        }
        return p;
    }
    void Update()
    {

    }
}
