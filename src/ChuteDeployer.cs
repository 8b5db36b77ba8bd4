/*
 * Grows two chute objects toward a target local scale and position once Deploy is called, while
 * two anchor objects swing about their z axis toward random angles that are re-picked at random
 * intervals; all motion runs in FixedUpdate and only after Deploy sets the flag.
 */
using UnityEngine;

public class ChuteDeployer : MonoBehaviour {

	public Vector3 finalScale = new Vector3 (16, 16, 3);
	public Vector3 finalPosition = new Vector3 (0, 0, 8);
	public GameObject chute1;
	public GameObject chute2;

	public GameObject chuteAnchor1;
	public GameObject chuteAnchor2;

	public int randomStepMin = 10;
	public int randomStepMax = 60;
	int randomStepIndex = 0;
	int randomStep = 30;
	float rotationTarget = 0;
	float rotationTarget2 = 0;
	float currentRotation = 0;
	public float speed = 1;
	public float speedRotate = 5;

	// Use this for initialization
	void Start () {
	
	}
	

	public void Deploy(){
		gameObject.SetActive (true);  //Make sure the chute object is active before deploying
		shouldDeploy = true;

	}

	/// <summary>
	/// Nothing here clears this once Deploy sets it, so the easing keeps running every fixed step.
	/// </summary>
	bool shouldDeploy = false;
	void FixedUpdate(){
		if (shouldDeploy) {
			// Lerp by deltaTime*speed closes a fixed share of the remaining gap each step (0.02 s
			// × 1 = 2%), so values approach the target without reaching it.
			chute1.transform.localScale = Vector3.Lerp (chute1.transform.localScale, finalScale, Time.deltaTime * speed);
			chute1.transform.localPosition = Vector3.Lerp (chute1.transform.localPosition, finalPosition, Time.deltaTime * speed);

			chute2.transform.localScale = Vector3.Lerp (chute1.transform.localScale, finalScale, Time.deltaTime * speed);
			chute2.transform.localPosition = Vector3.Lerp (chute1.transform.localPosition, finalPosition, Time.deltaTime * speed);

			chuteAnchor1.transform.rotation = Quaternion.Euler(chuteAnchor1.transform.rotation.eulerAngles.x, chuteAnchor1.transform.rotation.eulerAngles.y, Mathf.LerpAngle(chuteAnchor1.transform.rotation.eulerAngles.z, rotationTarget, Time.deltaTime * speedRotate));
			chuteAnchor2.transform.rotation = Quaternion.Euler(chuteAnchor2.transform.rotation.eulerAngles.x, chuteAnchor2.transform.rotation.eulerAngles.y, Mathf.LerpAngle(chuteAnchor2.transform.rotation.eulerAngles.z, rotationTarget2, Time.deltaTime * speedRotate));

			// Integer Random.Range excludes its max, so targets move by -80 to 79 degrees and the
			// next interval is 10 to 59 steps by default.
			if (randomStepIndex > randomStep) {
				rotationTarget = chuteAnchor1.transform.rotation.eulerAngles.z + Random.Range (-80, 80);
				rotationTarget2 = chuteAnchor2.transform.rotation.eulerAngles.z + Random.Range (-80, 80);
				randomStep = Random.Range (randomStepMin, randomStepMax);
				randomStepIndex = 0;
			}

			randomStepIndex++;
		}
	}

}
