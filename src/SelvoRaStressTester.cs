using UnityEngine;

public class SelvoRaStressTester : MonoBehaviour
{
    /// <summary>
    /// Trails using StressTestTrailPrefabTarget; AmountTarget instances are spawned, driven at
    /// Speed.
    /// </summary>
    [Header("Target Trails")]
    public GameObject StressTestTrailPrefabTarget;
    //Number of trails to create in Start()
    public int AmountTarget = 5;
    //How quickly the target point moves.  
    public float Speed = 7f;


    /// <summary>
    /// Trails using StressTestTrailPrefabSpline; their target point stays within Radius of this
    /// object.
    /// </summary>
    [Header("Spline Trails")]
    public GameObject StressTestTrailPrefabSpline;
    //Number of trails to create in Start()
    public int AmountSpline = 5;
    [Space]
    //Radius that spline target point can move away from this object.
    public float Radius = 15f;

    //This objects transform.
    private Transform m_transform;

    /// <summary>
    /// Spawns both groups of trails once, using the Amount fields as counts.
    /// </summary>
    void Start()
    {
        m_transform = transform;
        for (int i = 0; i < AmountTarget; i++)
        {
            Instantiate(StressTestTrailPrefabTarget, m_transform);
        }
        for (int i = 0; i < AmountSpline; i++)
        {
            Instantiate(StressTestTrailPrefabSpline, m_transform);
        }
    }

    /// <summary>
    /// Runs on the physics step, so trail movement follows the fixed timestep rather than the frame
    /// rate.
    /// </summary>
    void FixedUpdate()
    {
        float time = Time.time;
        for (int i = 0; i < m_transform.childCount; i++)
        {
            Transform child = m_transform.GetChild(i);
            if (i < AmountTarget)
            {
                // Around a circle of Radius, spread evenly, at Speed along the circle.
                float angle = Speed * time / Radius + i * 2f * Mathf.PI / AmountTarget;
                child.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * Radius;
            }
            else
            {
                // A unit direction that wanders, scaled by a distance that swings within Radius.
                float t = time + i;
                Vector3 direction = new Vector3(Mathf.Cos(t) * Mathf.Cos(2f * t), Mathf.Sin(t) * Mathf.Cos(2f * t), Mathf.Sin(2f * t));
                child.localPosition = direction * (Radius * Mathf.Sin(3f * t));
            }
        }
    }
}
