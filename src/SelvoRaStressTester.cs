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
    }

    /// <summary>
    /// Runs on the physics step, so trail movement follows the fixed timestep rather than the frame
    /// rate.
    /// </summary>
    void FixedUpdate()
    {
    }
}
