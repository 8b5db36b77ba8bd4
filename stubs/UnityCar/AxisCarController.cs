// Stand-in for UnityCar (vehicle physics): AxisCarController, the input side. Every fixed step it
// hands the Drivetrain on the same object its throttle: full under fullThrottleOverride, else the
// "Throttle" input axis clamped to 0..1 (any pressed throttle is at least minThrottle). With
// smoothInput the throttle follows that target at throttleTime (full travels) per second instead
// of jumping. clutchDisengaged cuts the engine from the wheels (read by Drivetrain).
using UnityEngine;

public class AxisCarController : MonoBehaviour
{
    public bool fullThrottleOverride;
    public bool clutchDisengaged;
    public float minThrottle;
    public float throttleTime = 10f;
    public bool smoothInput;

    private Drivetrain drivetrain;

    void Start()
    {
        drivetrain = GetComponent<Drivetrain>();
    }

    void FixedUpdate()
    {
        if (drivetrain == null)
        {
            return;
        }

        float target;
        if (fullThrottleOverride)
        {
            target = 1f;
        }
        else
        {
            target = Mathf.Clamp01(Input.GetAxis("Throttle"));
            if (target > 0f)
            {
                target = Mathf.Max(target, minThrottle);
            }
        }

        if (smoothInput && !fullThrottleOverride)
        {
            drivetrain.throttle = Mathf.MoveTowards(drivetrain.throttle, target, throttleTime * Time.fixedDeltaTime);
        }
        else
        {
            drivetrain.throttle = target;
        }
    }
}
