// Stand-in for UnityCar (vehicle physics): Drivetrain, engine and driven wheels in one simple
// model. Every fixed step, while the clutch is engaged (AxisCarController.clutchDisengaged false
// or no controller), the rpm climbs at revRate * throttle per second up to the limiter (5 % past
// maxRPM, so a caller watching rpm > maxRPM sees it pass); otherwise, or with no throttle, it falls
// back toward idleRPM at fallRate per second. With the clutch engaged, a Rigidbody on the same
// object that is not frozen along Z is pushed forward (+Z of the transform) at
// acceleration * throttle * (1 - spinLoss) m/s^2. The tyres hold the car against sliding sideways:
// its sideways speed dies away at sideGrip per second, so a side push moves it only a little.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
    public float throttle;
    public float spinLoss;
    public float rpm = 1000f;
    public float maxRPM = 9000f;
    public float idleRPM = 1000f;
    public float revRate = 1500f;
    public float fallRate = 3000f;
    public float acceleration = 10f;
    public float sideGrip = 40f;

    private AxisCarController controller;
    private Rigidbody body;

    void Start()
    {
        controller = GetComponent<AxisCarController>();
        body = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        bool engaged = controller == null || !controller.clutchDisengaged;

        if (engaged && throttle > 0f)
        {
            rpm = Mathf.Min(rpm + revRate * throttle * dt, maxRPM * 1.05f);
        }
        else
        {
            rpm = Mathf.MoveTowards(rpm, idleRPM, fallRate * dt);
        }

        if (engaged && body != null && (body.constraints & RigidbodyConstraints.FreezePositionZ) == 0)
        {
            body.AddForce(transform.forward * (acceleration * throttle * (1f - spinLoss)), ForceMode.Acceleration);
        }

        if (body != null)
        {
            body.AddForce(transform.right * (-sideGrip * Vector3.Dot(body.velocity, transform.right)), ForceMode.Acceleration);
        }
    }
}
