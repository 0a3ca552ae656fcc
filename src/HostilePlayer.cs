/*
 * Drives a chasing defender that runs along its facing once the Runner is within activationDist,
 * aims straight at it inside half that range, and tackles inside tackleDist. A coroutine, started
 * once, re-aims at random intervals that grow with distance. If play stops before a tackle, it
 * plays the victory animation and moves away from the runner. After a tackle it is destroyed two
 * seconds later.
 */
using UnityEngine;
using System.Collections;

public class HostilePlayer : MonoBehaviour {

	private Transform target;
	public int activationDist = 10;
	public int tackleDist = 4;

	public int moveSpeed = 4;

	private bool tackled = false;
	private Animation anim;
	private PlayManager playManager;
	private Vector3 justRun;
	public string victoryAnimation = "victory";
	private float animationSpeed;
	public float lowSpeedRange = 0.9f;
	public float highSpeedRange = 1.1f;
	private bool trackingStarted = false;
	private float distance;

	// Use this for initialization
	void Start () {
		target = GameObject.Find("Runner").transform;
		anim = GetComponent<Animation> ();
		playManager = PlayManager.instance;
		justRun = new Vector3 (Random.Range(-10, 10), 0, -1);

		// A random speed factor scales both the run animation and the movement, and a random start
		// time puts defenders out of step.
		animationSpeed = Random.Range (lowSpeedRange, highSpeedRange);
		anim ["run"].speed = animationSpeed;
		anim ["run"].time = Random.Range (0f, 1f);
	}
	
	// Update is called once per frame
	void Update () {

		if (playManager.running == false && tackled == false) {
			anim.CrossFade(victoryAnimation);
			// Points from the runner to this object, so the defender turns and walks away.
			Vector3 targetDir = transform.position - target.transform.position;
			transform.rotation = Quaternion.LookRotation(targetDir);
			transform.position += transform.forward * moveSpeed * animationSpeed * Time.deltaTime;
			return;
		}


		if (tackled == true) {
			Destroy (gameObject, 2);
			return;
		}

		distance = Vector3.Distance (transform.position, target.position);

		// if player is too close, start following
		if (distance < activationDist) {
			transform.position += transform.forward * moveSpeed * animationSpeed * Time.deltaTime;
			if(trackingStarted == false)
			{
				trackingStarted = true;
				StartCoroutine("FollowPlayer");
			}
		}

		// if player is too close, just go for it (without reacting to player movement)
		if (distance < activationDist/2) {
			transform.LookAt(target);
		}

		// if plauer is really close, tackle the player
		if (distance < tackleDist) {
			transform.LookAt(target);
			anim.CrossFade("tackle");
			tackled = true;
		}

	}

	IEnumerator FollowPlayer()
	{
		while(true)
		{
			if(playManager.running == false)
				break;
			if(tackled == true)
				break;

			transform.LookAt(target);
			
			// Waits a random time up to distance / 20 seconds, e.g. up to 0.4 s at 8 units, so
			// closer defenders re-aim more often.
			yield return new WaitForSeconds(Random.Range(0.0f, distance / 20));
		}
	}
}
