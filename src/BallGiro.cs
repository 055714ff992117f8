using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Visual shell that copies the moving ball's position each frame and turns and spins
/// rotationParent from the ball's velocity and angular velocity.
/// </summary>
public class BallGiro : MonoBehaviour
{

	static BallGiro instance;
	static GameObject parentObject;

	//ball control
	public GameObject rotationParent, dummyBall;

	//effects
	public ParticleSystem sparklesFloor, dustFloor;
	public GameObject particlesHit;
	public GameObject particlesPuff, particlesSpeed;
	public AudioClip soundAppear;
	BallBehaviour ball;
	bool freezed;

	//vars
	public bool isActive = true;

	//general variables
	Vector3 lookVelocity = Vector3.zero;    //variable to hold new object look position (velocity or angularvelocity)

	/// <summary>
	/// Lazily looks up a scene object named "BallGiro"; returns null and logs when none exists.
	/// </summary>
	public static BallGiro GetInstance ()
	{

		if (!instance) {
			parentObject = GameObject.Find ("BallGiro");        

			if (parentObject != null) {
				instance = parentObject.GetComponent<BallGiro> ();
			} else {
				Debug.Log ("WTF : no instance found for BallGiro");
			}
		}
			
		return instance;
	}

	// Use this for initialization
	void Start ()
	{
		ball = BallBehaviour.GetInstance (); // look(s) for instance of moving ball
	}

	// Update is called once per frame
	void Update ()
	{
		if (freezed)
			return;
		
		if (isActive && ball) {
			transform.position = ball.transform.position;   // position of BallGiro objet = position of the moving Ball object
		}
	}

	#region // hide/show/start =>

	public void Hide ()
	{
		rotationParent.SetActive (false);   // disable the rotationParent object to Hide it
	}

	public void Show ()
	{
		rotationParent.SetActive (true);   // <= enable the rotationParent object to Show it
	}

	public float Appear ()
	{
		float animationDuration = 0.1f;

		Show ();
		StartCoroutine (AppearAnimation (animationDuration));

		// The small margin past the animation length gives callers a wait time that outlasts the
		// coroutine.
		return animationDuration + 0.01f;
	}

	IEnumerator AppearAnimation (float duration)
	{
		// Waits one frame before resetting the local position of rotationParent.
		yield return true;

		rotationParent.transform.localPosition = Vector3.zero;
	}

	#endregion //=> Hide/Show/Start

	void OnGameFreeze ()
	{
		freezed = true;
	}

	void OnGameUnfreeze ()
	{
		freezed = false;
	}

	void FixedUpdate ()
	{
		UpdateGiro ();  // only one UpdateGiro 
	}

	public void UpdateGiro ()
	{
		if (freezed)
			return;
		
		if (isActive && ball) {
			// get current position and velocity of the object and compare it to its previous position
			// use angular velocity to rotate the BallGiro object 
		
			Vector3 ballVelocity = ball.velocity;                
			float ballVelocityMagnitude = ball.velocityMagnitude;    
			Vector3 ballAngularVelocity = ball.angularVelocity;          
        
			// Velocity is zero if ball:  Objet is in flight
			//                            it is going slower than 0.1 units / second.   velocity magnitude == speed
			//                            physics fail on the Object
        
			float verticalAngle = 90f - Vector3.Angle (Vector3.up, ball.heading);    
        
			if (ballAngularVelocity != Vector3.zero) {
				// takes angular velocity if it's not Vector3zero
				lookVelocity = ballAngularVelocity;
			} 

			// Below this speed the facing comes from the heading instead, so a stopped ball still
			// points along its route.
			if (ballVelocityMagnitude < 0.001f) {
				lookVelocity = Vector3.Cross (ball.heading, Vector3.down);
			}

			// Dropping y keeps the shell yawing about the vertical axis only.
			lookVelocity.y = 0; //no transfer along the y axis
        
			if (lookVelocity != Vector3.zero) {
				float slerpWeight = 0.25f; //default 0.25f
				// speeded based rotation speed, more movement made with less angle per sec => mouvement smoother
				slerpWeight = ballVelocity.sqrMagnitude;

				// On a near-level heading the weight never falls below 0.25, so the shell keeps
				// turning even when slow; on slopes a slow ball turns slowly. Example: speed 0.3
				// gives sqrMagnitude 0.09, weight 0.09 on a slope and 0.25 when level.
				float ballVelocitySqrMagnitudMin = (Mathf.Abs (verticalAngle) > 1) ? 0 : 0.25f;    
				slerpWeight = Mathf.Clamp (slerpWeight, ballVelocitySqrMagnitudMin, 0.25f);   

				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (lookVelocity.normalized), slerpWeight); 
			}

			Vector3 angularVelocity = ballAngularVelocity;
			angularVelocity.y = 0;
			// The angular-speed magnitude is used directly as degrees per physics step around
			// local forward.
			Vector3 angularVelocityInDegree = Vector3.forward * angularVelocity.magnitude * 1f; 
			rotationParent.transform.rotation = rotationParent.transform.rotation * Quaternion.Euler (angularVelocityInDegree);
         
			//hack for init
			if (ball.initState) {
				lookVelocity = Vector3.Cross (ball.heading, Vector3.down);
				transform.rotation = Quaternion.LookRotation (lookVelocity.normalized);
			}
		}
	}

	public void OnObjectCollision (Collision collisionInfo, float collisionIntensity)
	{

	}

	public void SetPosition (Vector3 pos)
	{

		transform.position = pos;    //set positon

	}

	public void SetAspect (Vector3 velocity, Vector3 angularVelocity)
	{

		//set direction    
		if (angularVelocity != Vector3.zero && velocity.magnitude > 0.01f) {
			lookVelocity = angularVelocity;				//takes angular velocity if it's not 0
		} 
        
		//set direction with rotation change
		if (lookVelocity != Vector3.zero) {
			float slerpWeight = 0.25f;									//default 0.25f
       
			transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (lookVelocity), slerpWeight); 
		}

		//set rotation
		Vector3 angularVelocityInDegree = Vector3.forward * angularVelocity.magnitude;      
		rotationParent.transform.rotation = rotationParent.transform.rotation * Quaternion.Euler (angularVelocityInDegree);
        
	}

	public void SetDirection (Vector3 angularVelocity)
	{
		lookVelocity = angularVelocity;
	}

	public void SetRotation (Vector3 angularVelocity)
	{
		Vector3 angularVelocityInDegree = Vector3.forward * angularVelocity.magnitude;      
		rotationParent.transform.rotation = rotationParent.transform.rotation * Quaternion.Euler (angularVelocityInDegree);
	}
	
}
