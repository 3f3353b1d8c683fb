using UnityEngine;

/// <summary>
/// Hovering ship model: keeps the Animator "state" parameter in sync and runs the thruster effects.
/// </summary>
public class ScvBehaviour : MonoBehaviour
{
    Animator scvAni;
    SU_Thruster[] scvThrusters;
    public float suspendHight = 0.01f;
    public float suspendSpeed = 0.01f;
    int state = 0;
    float baseY;

    public int State
    {
        get
        {
            return state;
        }
        // Assigning the field directly would skip pushing the value to the Animator.
        set
        {
            state = value;
            if (scvAni)
            {
                scvAni.SetInteger("state", state);
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        scvAni = GetComponent<Animator>();
        baseY = transform.position.y;
        if (scvAni)
        {
            // Takes the starting state from the Animator rather than keeping the field default of
            // 0.
            state = scvAni.GetInteger("state");
        }
        scvThrusters = GetComponentsInChildren<SU_Thruster>();
        StartEngine(true);
    }

    void StartEngine(bool isOpen)
    {
        foreach (SU_Thruster t in scvThrusters)
        {
            if (isOpen)
            {
                t.StartThruster();
            }
            else
            {
                t.StopThruster();
            }
        }
    }

    /// <summary>
    /// 设定动画效果
    /// </summary>
    /// <param name="state"></param>
    public void setNpcAni(int state)
    {
        State = state;
    }

    // Update is called once per frame
    void Update()
    {
        // Y bounces between the starting world Y and that plus suspendHight, overriding any other vertical
        // motion.
        transform.position = new Vector3(transform.position.x, baseY + Mathf.PingPong(Time.time * suspendSpeed, suspendHight), transform.position.z);
    }
}
