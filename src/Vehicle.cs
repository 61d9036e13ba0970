/*
 * Shared base for race vehicles, holding speed, steering, drift, gravity, item, lap and audio
 * state that other components drive through public calls. Start rescales the speed fields once and
 * then calls InitializeVehicle for derived setup. Per-frame calls such as Accelerate, Turn,
 * StraightenOut and Gravity update forwardVelocity, moveDirection and currentGravityVelocity,
 * which are protected so derived classes can read them. Triggers and collisions start spin-out,
 * boost, slow-down and rainbow-ride coroutines; each is guarded by its own flag, so a second start
 * while one runs does nothing, and each restores its multiplier when done. While paused, the
 * coroutine timers stop advancing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Start fetches this CharacterController, and Gravity and TurnAwayFromWall rely on it.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public abstract class Vehicle : HKBehaviour {
	// movement and acceleration variables
	public float maxSpeed;
	/// <summary>
	/// Start rescales maxSpeed, maxReverseSpeed, acceleration, decceleration, maxTurnSpeed and
	/// maxDriftSpeed in place; breakSpeed, grip and the angle fields keep their inspector values,
	/// and running Start twice would scale them again.
	/// </summary>
	public float maxReverseSpeed;
	public float maxTurningAngle;
	public float acceleration;
	public float decceleration;
	public float breakSpeed;
	public float maxTurnSpeed;
	public float driftMaxTurnAngle;
	public float driftMinTurnAngle;
	public float maxDriftSpeed;
	public float grip;
	public float spinOutTime;
	public float spinOutSpinSpeed;
	public float gravity = 9.8f;
	public Transform vehicleMeshTransform;
	public VehicleParticles boostParticle;
	public VehicleParticles rainbowParticle;
	public float boostMultiplier = 2.0f;
	public float boostDuration = 3.0f;
	public float jumpForce;
	/// <summary>
	/// A "Race Position Switch" trigger copies lapCompletion into lapCompletionBaseValue.
	/// </summary>
	public float lapCompletion;
	public float lapCompletionBaseValue;
	public GameObject[] powerUps;
	public Collider carCollider;

	//audio variables
	public AudioClip vehicleEngineAudio;
	public AudioClip skidAudio;
	public AudioClip spinOutAudio;
	public AudioClip boostAudio;
	public AudioClip shieldActivatedAudio;
	public AudioClip shieldAudio;
	public AudioClip rainbowRideActivateAudio;
	public AudioClip rainbowRideAudio;
	public AudioClip treacleTimeAudio;
	public AudioClip creamPieAudio;
	public AudioClip trafficConeAudio;
	public float engineVolume = 0.7f;

	//external forces
	protected Vector3 externalForce = Vector3.zero;

	//race position affiliated
	public float rubberbandBonus;
	public float rubberbandPenalty;
	/// <summary>
	/// Added to the target top speed in Accelerate; set to rubberbandBonus, rubberbandPenalty or 0
	/// by the three rubberband methods.
	/// </summary>
	private float rubberbandModifier;

	//items
	public GameObject clocks;
	protected bool hasShield;
	protected bool hasPowerup = false;
	private WindObstacle windObstacleComponent;
	/// <summary>
	/// Index into powerUps chosen by pickupItem; it only has meaning while hasPowerup is true.
	/// </summary>
	protected int powerupIndex;

	//general vars
	protected bool isDrifting = false;
	public GameObject heldPowerup; //this is the powerup prefab instance that is created for holding the item
	/// <summary>
	/// Decremented when an item is held, not when it is deployed.
	/// </summary>
	protected int powerupUsesLeft;

	// flow variables
	protected CharacterController characterController;
	public float forwardVelocity; //public for autopilot
	protected float currentGravityVelocity = 0.0f;
	protected bool isTurning = false;
	protected float turningAngle = 0.0f;
	protected Vector3 moveDirection = Vector3.zero;
	protected float turningRadians;
	protected bool accelerate = false;
	protected Transform cachedTransform;
	protected bool isSpinningOut = false;
	public bool IsSpinningOut { get { return isSpinningOut; } }
	protected float currentGrip;
	protected bool isBoosting = false;
	protected int timesCrossingFinishLine = 0;
	protected int timesCrossingMidPoint = 0;
	protected int completedLaps = 0;
	/// <summary>
	/// Starts at -1 and changes only through the apex methods.
	/// </summary>
	protected int nextApexIndex = -1;
	protected bool usingRainbowRide;
	protected HKAudioController audioController;
	protected Vector3 wallTurnDirection;
	/// <summary>
	/// Set true by a Track hit and cleared by every Gravity call, so it means the track was touched
	/// since the last Gravity call.
	/// </summary>
	private bool grounded = true;
	/// <summary>
	/// Converted top speed captured before any multiplier, used to normalise the engine pitch.
	/// </summary>
	private float maxNormalSpeed;
	protected int playerID;
	protected bool isPaused;

	//All multipliers for the vehicle's speed will multiply together to get the final value
	protected float speedUpMultiplier = 1.0f;
	protected float spinoutMultiplier = 1.0f;
	protected float speedDownMultiplier = 1.0f;
	public Animator animator;

	protected bool isHoldingPowerup = false;

	//the combined speed multiplier
	protected float speedMultiplier = 1.0f;

	/// <summary>
	/// Guards SlowDown so overlapping slow-downs don't stack.
	/// </summary>
	private bool isSlowedDown;

	// Use this for initialization
	public void Start() {
		// This must come before maxSpeed is converted below; otherwise maxNormalSpeed would be
		// scaled twice.
		maxNormalSpeed = convertFromMilesToMeters (maxSpeed);

		currentGrip = grip;
		cachedTransform = transform;
		moveDirection = transform.forward;
		characterController = gameObject.GetComponent<CharacterController>();
		acceleration = convertFromMilesToMeters (acceleration);
		decceleration = convertFromMilesToMeters (decceleration);
		maxSpeed = convertFromMilesToMeters (maxSpeed);
		maxTurnSpeed = convertFromMilesToMeters (maxTurnSpeed);
		maxDriftSpeed = convertFromMilesToMeters (maxDriftSpeed);
		maxReverseSpeed = convertFromMilesToMeters (maxReverseSpeed);
		// Runs after the conversions, so derived setup sees the rescaled values.
		InitializeVehicle ();

		distanceTravelledLastFrame = 0;
		// Requires a Player component; its id indexes PersistentData.Sing.players elsewhere in
		// this class.
		playerID = GetComponent<Player> ().id;
		lastPosition = transform.position;
		animator = GetComponentInChildren<Animator> ();
	}

	public float GetTurningAngle(){
		return turningAngle;
	}

	public CharacterController GetCharacterController(){
		return characterController;
	}

	public void SetEngineAudioPitch(){
		if (audioController != null) {
			// Pitch is 1 at rest, 2 at half of maxNormalSpeed and 3 at full speed; boosts can push
			// it higher.
			audioController.SetPitch(0, Mathf.Abs (forwardVelocity) / maxNormalSpeed * 2.0f + 1);
		}
	}

	public Vector3 GetMoveDirection(){
		return (moveDirection);
	}

	/// <summary>
	/// Channel 0 carries the looping engine sound and channel 1 the one-shot effects; Pause, Drift
	/// and the item audio methods use audioController without a null check, so this must be called
	/// first.
	/// </summary>
	public void SetAudioController(HKAudioController ac){
		audioController = ac;
		audioController.SetAudioClip(0, vehicleEngineAudio, VolumeType.FX, engineVolume);
		audioController.Loop(0, true);
		audioController.SetVolume(0, VolumeType.FX, engineVolume);
		audioController.Play (0);
	}

	public void Pause(){
		audioController.Pause();
	}

	public void UnPause(){
		audioController.Play(0);
	}

	public float GetForwardVelocityMPH(){
		return(convertFromMetersToMiles (forwardVelocity));
	}

	public float GetForwardVelocity(){
		return (forwardVelocity);
	}

	protected float convertFromMilesToMeters(float miles){
		// For example, 10 becomes about 4.47.
		return (miles * 0.44703925f);
	}

	protected float convertFromMetersToMiles(float meters){
		// For example, about 4.47 becomes about 10.
		return (meters * 2.2369400f);
	}

	protected virtual void InitializeVehicle(){}

	public bool IsDrifting(){
		return ( isDrifting );
	}

	public void Accelerate (){
		// Example: a boost (2) during a slow-down (0.5) and a spin-out (0.5) gives 0.5. This is
		// the only place speedMultiplier is recomputed.
		speedMultiplier = speedUpMultiplier * speedDownMultiplier * spinoutMultiplier;
		accelerate = true;
		if (isTurning) {
			if (!isDrifting) {
				// MoveTowards never overshoots the target, so when the target drops, for instance
				// after a boost ends, speed is pulled down at the acceleration rate.
				forwardVelocity = Mathf.MoveTowards (forwardVelocity, (maxTurnSpeed * speedMultiplier + rubberbandModifier), (acceleration * speedMultiplier) * Time.deltaTime);
			} else {
				forwardVelocity = Mathf.MoveTowards (forwardVelocity, (maxDriftSpeed * speedMultiplier + rubberbandModifier), (acceleration * speedMultiplier) * Time.deltaTime);
			}
		} else { 
			forwardVelocity = Mathf.MoveTowards (forwardVelocity, (maxSpeed * speedMultiplier + rubberbandModifier), (acceleration * speedMultiplier) * Time.deltaTime);
		}

	}

	public void Reverse(){
		// Forward speed is first braked at breakSpeed, then reversed at acceleration down to
		// -maxReverseSpeed; no speed multiplier applies here.
		if (forwardVelocity > 0) {
			forwardVelocity = Mathf.MoveTowards (forwardVelocity, 0, breakSpeed * Time.deltaTime);
		} else {
			forwardVelocity = Mathf.MoveTowards (forwardVelocity, -maxReverseSpeed, acceleration * Time.deltaTime);
		}
	}

	public void Deccelerate(){
		accelerate = false;
		// Coasts toward zero from either a forward or a reverse speed.
		forwardVelocity = Mathf.MoveTowards (forwardVelocity, 0, decceleration * Time.deltaTime);
	}

	//this method sets if the vehicle is drifting. A drift only starts while turning, and plays the skid sound
	public void Drift( bool drift ){
		// A drift starts only while turning and not already drifting, so the skid plays once per
		// drift; passing false always ends the drift.
		if ( drift )
		{
			if ( !isDrifting && isTurning )
			{		
				audioController.PlayOneShot(1, skidAudio);
				isDrifting = true;
			}
		}else{
			isDrifting = drift;
		}
	}

	public virtual void Pitch(float pitchAngle){}

	public virtual void FlattenOut(){}

	//spin the vehicle mesh around
	//if player is controlling the car, haptics activate as well
	protected virtual IEnumerator SpinOutCoroutine(){
		float time = 0;

		// The mesh transform must have at least one child.
		Transform vehicleMeshChildTransform = vehicleMeshTransform.GetChild(0);
		// If a spin-out is already running, this call ends at once.
		if(!isSpinningOut){
			isSpinningOut = true;
			// The halved speed only takes effect when Accelerate next recomputes speedMultiplier.
			spinoutMultiplier = 0.5f;
			audioController.PlayOneShot(1, spinOutAudio);
			// Rumble is sent only to human players still racing.
			if(PersistentData.Sing.players[playerID].type == PlayerType.Human && !PersistentData.Sing.players[playerID].hasFinishedRace){
				InputManager.Rumble((uint)playerID);
			}
			while(time < spinOutTime){
				// While paused the spin and timer stop, but the coroutine keeps yielding.
				if(!isPaused){
					vehicleMeshChildTransform.Rotate (0.0f, spinOutSpinSpeed * Time.deltaTime, 0.0f, Space.Self);
					time += Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
			// Restores the spun child and realigns the mesh with the vehicle root.
			vehicleMeshChildTransform.localRotation = Quaternion.identity;
			isSpinningOut = false;
			spinoutMultiplier = 1.0f;
			vehicleMeshTransform.rotation = transform.rotation;
		}
	}

	protected void SetAnimationVariables(){
		animator.SetFloat ("Speed", forwardVelocity);
		// Maps the steering angle to 0..1: -maxTurningAngle gives 0, straight gives 0.5 and
		// +maxTurningAngle gives 1, eased toward that value at twice deltaTime per frame.
		animator.SetFloat ("TurningAngle", Mathf.Lerp(animator.GetFloat ("TurningAngle"), (turningAngle / maxTurningAngle * 0.5f + 0.5f), Time.deltaTime * 2.0f));
		animator.SetBool ("SpinningOut", isSpinningOut);
		animator.SetBool ("Using Rainbow Ride", usingRainbowRide);
	}

	public void OnTriggerEnter(Collider collider){
		switch(collider.tag){
		case ("Falling Obstacle"):
			// These start the coroutine directly, so unlike SpinOut they ignore the shield and the
			// rainbow ride.
			StartCoroutine (SpinOutCoroutine ());
			break;

		case ("Ground Obstacle"):
			StartCoroutine (SpinOutCoroutine ());
			break;

		case ("Slippery Obstacle"):
			ChangeGrip(collider.GetComponent<SlipperyObstacle>().GetGrip());
			break;

		case ("Speed Boost"):
			StartCoroutine("BoostCoroutine", boostDuration);
			break;

		case ("Race Position Switch"):
			lapCompletionBaseValue = lapCompletion;
			break;

		case ("Pickup"):
			// A pickup is ignored while an item is held or during a rainbow ride.
			if(!hasPowerup && !usingRainbowRide){
				pickupItem();
			}
			break;
		default: break;
		}
	}

	public string GetCurrentItemName(){
		if (hasPowerup)
			return(powerUps[powerupIndex].name);			
		else
			return("none");
	}

	public void setHasShield(bool b){
		hasShield = b;
	}

	public int GetRacePosition(){
		return(PersistentData.Sing.players[playerID].position);
	}

	public int GetLapCount(){
		return(this.Find<PositionTracker>().laps[playerID]);
	}
	
	public void IncreaseApexIndex(){
		nextApexIndex++;
	}
	
	public void DecreaseApexIndex(){
		nextApexIndex--;
	}

	public float GetRaceCompletion(){
		return(0.0f);
	}

	private void pickupItem(){
		//choose which powerup the player gets

		//get player's position from PersistentData
		int position = GetRacePosition();
		
		
		//generate random number that determines what powerup the player gets
		int roll;
		//get the total drop rate
		int totalPossibilities = 0;
		int numPlayers = PersistentData.Sing.players.Count;

		if(!usingRainbowRide){
			// Shifts the position by half the player count; with 8 players, position 6 becomes 2.
			// Each Powerup's chance is looked up with this shifted value.
			position -= (int)(numPlayers * 0.5f);
			//sum the chances of getting each possible powerup
			for(int i = 0; i < powerUps.Length; i++){
				totalPossibilities += powerUps[i].GetComponent<Powerup>().GetChanceOfPickup(position);
			}
			
			//generate a number between 0 and totalPossibilities - 1, which will determine the powerup
			roll = UnityEngine.Random.Range(0, totalPossibilities);
			
			//set temp vars to the first powerup
			int index = 0;
			Powerup tempPowerup = powerUps[index].GetComponent<Powerup>();
			float chanceSum = 0;
			powerupIndex = 0;
			index++;
			//move on to the next powerup while the random number lies beyond the current one's drop range
			for(; index < powerUps.Length && roll >= chanceSum + tempPowerup.GetChanceOfPickup(position); index++){
				chanceSum += tempPowerup.GetChanceOfPickup(position);
				tempPowerup = powerUps[index].GetComponent<Powerup>();
				powerupIndex = index;
			}

			//hold the powerup once it is choosen
			hasPowerup = true;
			powerupUsesLeft = powerUps[powerupIndex].GetComponent<Powerup>().uses;
		}
	}
	
	//instantiate the powerup out in front of the vehicle
	public virtual void HoldPowerup(){
		// An item is held only when one is owned, none is in hand and the car is not spinning out.
		if(hasPowerup && !isHoldingPowerup && !isSpinningOut){
			isHoldingPowerup = true;
			if(hasShield){
				// BroadcastMessage sends KillItem to this object and its children before the
				// shield flag is cleared.
				BroadcastMessage("KillItem");
				hasShield = false;
			}
			// The prefab is spawned holdOffset ahead of the mesh and parented to it so that it
			// moves with the car.
			heldPowerup = Instantiate(powerUps[powerupIndex], vehicleMeshTransform.position + vehicleMeshTransform.forward * powerUps[powerupIndex].GetComponent<Powerup>().holdOffset,vehicleMeshTransform.rotation) as GameObject;
			heldPowerup.GetComponent<Powerup>().holdItem(this, carCollider);
			heldPowerup.transform.parent = vehicleMeshTransform;
			powerupUsesLeft--;
			// Clearing hasPowerup at zero uses lets pickups be taken again.
			if(powerupUsesLeft <= 0){
				hasPowerup = false;
			}
		}
	}

	public virtual void DeployPowerup(){
		if (isHoldingPowerup && heldPowerup != null)
		{
			Powerup held = heldPowerup.GetComponent<Powerup>();
			// Only the z and y parts of deployOffset are used.
			heldPowerup.transform.position = vehicleMeshTransform.position + held.deployOffset.z * vehicleMeshTransform.forward;
			heldPowerup.transform.position += vehicleMeshTransform.up * held.deployOffset.y;
			held.Deploy();
		}
		// Cleared even when nothing was held, so a missing instance doesn't block the next hold.
		isHoldingPowerup = false;
	}

	protected PathNode FindClosestNode(){
		PathNode[] Nodes = (PathNode[])FindObjectsOfType(typeof(PathNode));
		PathNode closestNode = null;
		foreach(PathNode node in Nodes){
			// Only nodes at or below the vehicle's height are considered; the result is null if
			// there are none.
			if(node.transform.position.y <= cachedTransform.position.y)
			{
				if(closestNode == null)
				{
					closestNode = node;
				}else if(WiiUMath.SquareDistance(node.transform.position, cachedTransform.position) < WiiUMath.SquareDistance(closestNode.transform.position, cachedTransform.position)){
					closestNode = node;
				}
			}
		}
		return (closestNode);
	}
	
	//Gets the closest path node from the car, and proceeds downward from there
	public virtual IEnumerator RainbowRideCoroutine(float duration){
		float timer = 0.0f;
		PathNode currentNode = null;
		
		//start rainbow ride while moving downward on the simulation path
		if(!usingRainbowRide && !isSpinningOut){
			currentNode = FindClosestNode();

			usingRainbowRide = true;
			// Clearing isBoosting lets the BoostCoroutine started below pass its guard; a running
			// boost loop also tests isBoosting each frame.
			isBoosting = false;
			yield return new WaitForEndOfFrame();
			rainbowParticle.Play();
			StartCoroutine("BoostCoroutine", duration);
			audioController.Loop((int)VehicleAudioClips.RainbowRide, true);
			audioController.SetAudioClip((int)VehicleAudioClips.RainbowRide, rainbowRideAudio, VolumeType.FX, 1.0f);
			audioController.Play((int)VehicleAudioClips.RainbowRide);
			while(timer < duration){
				if(!isPaused){
					// Moves on at most one node per frame, once the vehicle is past the current
					// node along its path direction.
					if(WiiUMath.infrontOf(cachedTransform.position - currentNode.transform.position, currentNode.GetForwardPathDirection(0))){
						currentNode = (currentNode.nextNode[0]);
					}
					//do the slerp to face the next path node
					cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, Quaternion.LookRotation(currentNode.transform.position - cachedTransform.position, cachedTransform.up), 3.0f * Time.deltaTime);
					// Calling Accelerate each frame keeps the boosted speed during the ride.
					Accelerate();
					timer += Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
			rainbowParticle.Stop();
			audioController.Stop((int)VehicleAudioClips.RainbowRide);
			usingRainbowRide = false;
		}
	}

	//Slow down the player, activated by treacle time
	public IEnumerator SlowDown(float duration){
		float time = 0.0f;
		
		// Ignored during a rainbow ride or when already slowed; the 0.5 factor reaches speed
		// through Accelerate.
		if(!isSlowedDown && !usingRainbowRide){
			isSlowedDown = true;
			clocks.SetActive(true);
			speedDownMultiplier = 0.5f;
			StartTreacleTimeAudio();
			while(time < duration){
				if(!isPaused){
					time += Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
			clocks.SetActive(false);
			StopTreacleTimeAudio();
			speedDownMultiplier = 1.0f;
			isSlowedDown = false;
		}
	}

	public void OnTriggerExit(Collider collider){
		switch(collider.tag){
		case("Slippery Obstacle"):
			// Leaving a slippery area restores the base grip.
			ChangeGrip(grip);
			break;

		case("Wind Obstacle"):
			// Stay recomputes the wind force on every physics step; with overlapping winds, the
			// last one processed wins.
			externalForce = Vector3.zero;
			break;

		default: break;
		}
	}

	public void OnTriggerStay(Collider collider){
		switch(collider.tag){
		case("Wind Obstacle"):
			windObstacleComponent = collider.GetComponent<WindObstacle>();
			externalForce = windObstacleComponent.GetWindForce() * windObstacleComponent.GetWindDirection();
			break;

		default: break;
		}
	}

	public void ChangeGrip(float surfaceGrip){
		currentGrip = surfaceGrip;
	}

	//speed changing coroutines
	public IEnumerator BoostCoroutine(float boostDuration){
		float time = 0;
		if(!isBoosting){
			isBoosting = true;
			if(!usingRainbowRide){
				boostParticle.Play();
			}
			if(PersistentData.Sing.players[playerID].type == PlayerType.Human && !PersistentData.Sing.players[playerID].hasFinishedRace){
				InputManager.Rumble((uint)playerID);
			}
			speedUpMultiplier = boostMultiplier;
			if(!usingRainbowRide)
			{
				audioController.PlayOneShot(1, boostAudio);
			}
			// Ends early if isBoosting is cleared elsewhere, as RainbowRideCoroutine does.
			while(time < boostDuration && isBoosting){
				if(!isPaused){
					time += Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
			// The particle is stopped even when it was not played during a rainbow ride.
			speedUpMultiplier = 1.0f;
			isBoosting = false;
			boostParticle.Stop();
		}
	}

	public virtual void StraightenOut(){
		if(!isDrifting){
			turningAngle = 0.0f;
			// Grip sets the pull back to forward: grip 5 at 60 fps moves about 8% of the way each
			// frame.
			moveDirection = Vector3.Lerp(moveDirection, cachedTransform.forward, Time.deltaTime * currentGrip);
			isTurning = false;
		}
	}

	public virtual void Turn( float horizontalAxis){
		
		if(!isSpinningOut){
			//Drift Turning
			if ( isDrifting )
			{
				//if the original turning is to the right
				if ( turningAngle > 0.0f)
				{
					//if you have no left/right input
					if ( horizontalAxis == 0.0f)
					{
						// With no input, the angle eases toward the midpoint of the drift range;
						// with min 20 and max 60 it heads to 40 at 40 degrees per second.
						turningAngle = Mathf.MoveTowards(turningAngle, (driftMaxTurnAngle + driftMinTurnAngle) * 0.5f, ((driftMaxTurnAngle + driftMinTurnAngle) * 0.5f) * Time.deltaTime);
					}//otherwise...
					else{
						turningAngle += driftMaxTurnAngle * horizontalAxis * Time.deltaTime;
					}
					turningAngle = Mathf.Clamp( turningAngle, driftMinTurnAngle, driftMaxTurnAngle);
					// Half the angle plus 90 degrees: 40 gives 110 degrees, so the local direction
					// is about (-0.34, 0, 0.94). The Vector3 is turned into a Vector4 with w = 0,
					// so the matrix applies no translation.
					turningRadians = (Mathf.PI / 180.0f) * (turningAngle * 0.5f) + (Mathf.PI * 0.5f);
					moveDirection = Vector3.Lerp(moveDirection, vehicleMeshTransform.localToWorldMatrix * new Vector3( Mathf.Cos(turningRadians), 0, Mathf.Sin( turningRadians)), Time.deltaTime * 3.0f);
				}
				else//original turning is to the left
				{
					if (horizontalAxis != 0.0f)
					{
						turningAngle += driftMaxTurnAngle * horizontalAxis * Time.deltaTime;
					}
					else
					{
						// Negating lets the same MoveTowards work on left drifts.
						turningAngle = -Mathf.MoveTowards(-turningAngle, (driftMaxTurnAngle + driftMinTurnAngle) * 0.5f, ((driftMaxTurnAngle + driftMinTurnAngle) * 0.5f) * Time.deltaTime);
					}
					// An angle of exactly 0 falls into this branch, so a drift with no steering
					// becomes a left drift clamped to -driftMinTurnAngle.
					turningAngle = Mathf.Clamp( turningAngle, -driftMaxTurnAngle, -driftMinTurnAngle);
					turningRadians = (Mathf.PI / 180.0f) * (turningAngle * 0.5f) + (Mathf.PI * 0.5f);
					moveDirection = Vector3.Lerp(moveDirection, vehicleMeshTransform.localToWorldMatrix * new Vector3( Mathf.Cos(turningRadians), 0, Mathf.Sin( turningRadians)), Time.deltaTime * 3.0f);
				}
			}
			//Regular Turning
			else{
				turningAngle = maxTurningAngle * horizontalAxis;
				// The clamp handles axis values beyond ±1.
				turningAngle = Mathf.Clamp (turningAngle, -maxTurningAngle, maxTurningAngle);
				moveDirection = Vector3.Lerp(moveDirection, vehicleMeshTransform.forward, Time.deltaTime * currentGrip);
			}
			// Set even for zero input; only StraightenOut clears it.
			isTurning = true;
		}
	}

	public virtual void Gravity(){
		// Fall speed builds only while neither the controller nor a Track hit reports ground. At
		// 9.8 and 60 fps that adds about 0.16 per frame, reaching about 5 after 30 airborne
		// frames; otherwise it resets to one frame's worth.
		if(!characterController.isGrounded && !grounded){
			currentGravityVelocity += gravity * Time.deltaTime;
		}else{
			currentGravityVelocity = gravity * Time.deltaTime;
		}
		// Cleared so the next Track hit must set it again.
		grounded = false;
	}

	public void OnControllerColliderHit(ControllerColliderHit hit){
		switch(hit.collider.tag){
		//normalize to the ground
		case("Track"):	grounded = true;
						break;
		//possibly turn away from the wall
		case("Wall"):	TurnAwayFromWall(hit.normal);
						break;
		case("Bridge"):	GoOverUnder();
						break;

		default:	break;
		}	
	}

	protected void GoOverUnder(){
		// A 50/50 choice between Pitch(-1) and Pitch(1); the base Pitch does nothing.
		if(Random.Range(-1.0f, 1.0f) < 0.0f){
			Pitch(-1);
		}else{
			Pitch(1);
		}
	}

	protected virtual void TurnAwayFromWall(Vector3 normal){
		//Given the hit normal from the collider, calculate the vector that will turn the vehicle away from the wall

		wallTurnDirection = Vector3.Cross(normal, Vector3.up);
		characterController.Move (normal * 0.1f);
		
		// Flips the direction to whichever way the car already faces.
		if(Vector3.Dot (cachedTransform.forward, wallTurnDirection) < 0){
			wallTurnDirection = -wallTurnDirection;
		}
		
		// A horizontal normal such as a floor gives a zero vector, so the rotation eases toward
		// identity instead.
		if(wallTurnDirection == Vector3.zero){
			cachedTransform.rotation = Quaternion.Slerp (cachedTransform.rotation, Quaternion.identity, Time.deltaTime * 0.5f);
		}else{
			cachedTransform.rotation = Quaternion.Slerp (cachedTransform.rotation, Quaternion.LookRotation(wallTurnDirection), Time.deltaTime * 0.5f);
		}
	}

	public void CrossMidPoint(bool forward){
		if(forward){
			// Counts signed crossings, so going backward undoes a forward crossing.
			timesCrossingMidPoint++;
		}else{
			timesCrossingMidPoint--;
		}
	}

	public int GetTimesCrossingFinishLine(){
		return timesCrossingFinishLine;
	}

	public int GetTimesCrossingMidPoint(){
		return timesCrossingMidPoint;
	}

	public void SetNextApex(int index){
		nextApexIndex = index;
	}

	public int GetNextApex(){
		return nextApexIndex;
	}

	public void TightenRubberband(){
		rubberbandModifier = rubberbandBonus;
	}

	public void ResetRubberband(){
		rubberbandModifier = 0;
	}

	public void LoosenRubberband(){
		rubberbandModifier = rubberbandPenalty;
	}

	public void SpinOut(){
		if(hasShield){
			// A shield absorbs the hit through KillItem; otherwise the car spins out unless it is
			// on a rainbow ride.
			heldPowerup.BroadcastMessage("KillItem");
		}else if(!usingRainbowRide){
			StartCoroutine("SpinOutCoroutine");
		}
	}

	public bool GetHasPowerup(){
		return hasPowerup;
	}

	public int GetPowerupUsesLeft(){
		return powerupUsesLeft;
	}

	public void PlayShieldAudio(){
		audioController.PlayOneShot(1, shieldActivatedAudio);
	}

	public void StopShieldAudio(){
	}

	public void StartTreacleTimeAudio(){
		// Treacle audio loops on channel 1, the same channel the one-shot effects use.
		audioController.SetAudioClip(1, treacleTimeAudio, VolumeType.FX, 1.0f);
		audioController.Loop(1, true);
		audioController.Play(1);
	}
	
	public void StopTreacleTimeAudio(){
		audioController.Stop(1);
	}

	public void PlayTrafficConeAudio(){
		audioController.PlayOneShot (1, trafficConeAudio);
	}
	
	public void PlayCreamPieAudio(){
		audioController.PlayOneShot (1, creamPieAudio);
	}

	private float distanceTravelledLastFrame;
	private	Vector3 lastPosition;
	public float DistanceTraveledLastFrame(){
		// Computed from current speed and deltaTime rather than from lastPosition; it is negative
		// when reversing, and BoatPropeller reads it.
		return forwardVelocity * Time.deltaTime;
	}

	protected override void OnPause(PauseController controller){
		// The coroutines read isPaused to stop their timers.
		isPaused = true;
	}
	
	protected override void OnPlay(PauseController controller){
		isPaused = false;
	}
}
