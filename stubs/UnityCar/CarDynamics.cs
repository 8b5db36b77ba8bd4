// Stand-in for UnityCar (vehicle physics): CarDynamics, the car's physics root. The scripts only
// hold a reference to it; the driving itself is done by Drivetrain here.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
}
