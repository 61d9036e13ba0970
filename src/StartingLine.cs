/*
 * Builds the race grid when the scene starts. It works out how many racers there are, computes
 * their grid slots, assigns characters, vehicles and material indices, then spawns a vehicle and
 * avatar for each player, plus a split-screen camera for each human. Every player's controls stay
 * disabled while a per-player countdown coroutine runs; that coroutine waits for
 * SetAudioController to supply the audio controller, and only player 0's copy beeps, starts the
 * music and starts the enabled tracker. Finish events from the tracker chosen in Awake hand
 * finished vehicles to AI, play win or lose music and, three seconds later, switch the in-game
 * menu to a results screen. The controllers, cams and material index lists are all indexed by
 * player id.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

/// <summary>
///  Creates the player vehicles and avatars on start based on player customization.
/// </summary>
public sealed class StartingLine : HKBehaviour {

    private static PersistentData pd = PersistentData.Sing;

    #region Public Properties

    /// <summary>
    /// Vertical adjustment applied to vehicle meshes, the water trail and the camera centre offset;
    /// the default lowers them slightly.
    /// </summary>
    public float groundOffset = -0.15f;
    /// <summary>
    /// Forward distance from this transform to the first grid slot, in units of playerSeparation;
    /// see GetPositions.
    /// </summary>
    public float distFromFinishLine = 1.0f;
    /// <summary>
    /// Multiplies the whole grid offset, so it spaces players both sideways and forward.
    /// </summary>
    public float playerSeparation = 5.0f;
    public int playersPerRow = 4; // not used in adventure mode
    public Color skyboxColour;											// skybox colour ------
    /// <summary>
    /// Filled in sorted-player order in Awake but always read by player id, which assumes ids run
    /// from 0 to the player count minus one.
    /// </summary>
    public readonly List<Vehicle> controllers = new List<Vehicle>();
    /// <summary>
    /// Holds null for AI players; SetupHumanController fills the slot at the human's id.
    /// </summary>
    public readonly List<VehicleCameraController> cams = new List<VehicleCameraController>();
    public VehicleCameraController vehicleCameraPrefab;					// vehicle camera -----
    public Vehicle vehicleControllerPrefab;								// vehicle controller -
    public GameObject audioListener;									// audio listener -----
    public AudioClip trackMusic;										// track music
    public AudioClip countDownBeep1;									// countdown beep 1
    public AudioClip countDownBeep2;									// countdown beep 2
    public AudioClip loseMusic, winMusic;

    #endregion

    private HKAudioController audioController;
    private readonly List<PlayerData> finishedPlayers = new List<PlayerData>();
    /// <summary>
    /// Material choice per player id, sized to PlayerCount in DetermineCharactersAndVehicles and
    /// read when the vehicle and avatar renderers are built.
    /// </summary>
    private List<int> selectedCharacterMatIndices, selectedVehicleMatIndices;
    private PositionTracker posTracker;
    private AdventureTracker advTracker;
    /// <summary>
    /// allPlayersFinished makes the results navigation run once even if it is scheduled twice;
    /// musicPlaying stops StartMusic from restarting the track.
    /// </summary>
    private bool allPlayersFinished, musicPlaying;

    /// <summary>
    /// Outside play mode and in every non-adventure mode, the full field of Prefs.NUM_RACERS races.
    /// An adventure has a single racer, except time-attack missions 3, 7, 11, 15 and 19, which add
    /// a second slot for the ghost when player 0 has recorded positions for that mission.
    /// </summary>
    private int PlayerCount {
        get {
            if (!Application.isPlaying || PersistentData.Sing.Mode != Mode.Adventure) {
                return Prefs.NUM_RACERS;
            }
            if (pd.CurrentTrack.missionType == MissionType.TimeAttack) {
                switch (pd.CurrentTrack.trackNumber) {
                    case 3:
                        if (pd.players[0].mission3GhostPositions.Count > 0) {
                            return 2;
                        }
                        break;
                    case 7:
                        if (pd.players[0].mission7GhostPositions.Count > 0) {
                            return 2;
                        }
                        break;
                    case 11:
                        if (pd.players[0].mission11GhostPositions.Count > 0) {
                            return 2;
                        }
                        break;
                    case 15:
                        if (pd.players[0].mission15GhostPositions.Count > 0) {
                            return 2;
                        }
                        break;
                    case 19:
                        if (pd.players[0].mission19GhostPositions.Count > 0) {
                            return 2;
                        }
                        break;
                    default:
                        break;
                }
            }
            return 1;
        }
    }

    /// <summary>
    /// Order matters here. Grid slots come first because they cap how many players take part.
    /// Appearance choices must exist before vehicles and avatars are built. Each vehicle is created
    /// before its avatar, because the avatar is parented under the vehicle's AvatarEntryPoint.
    /// </summary>
    private void Awake() {
        int index = 0;
        posTracker = this.Find<PositionTracker>();
        advTracker = this.Find<AdventureTracker>();
        // The component removes itself before throwing, so a scene without both trackers is left
        // without a half-initialised grid builder.
        if (!posTracker) {
            DestroyImmediate(this);
            throw new MissingReferenceException("Must have a position tracker in the scene.");
        }
        if (!advTracker) {
            DestroyImmediate(this);
            throw new MissingReferenceException("Must have an adventure tracker in the scene.");
        }
        
        // Only one tracker's finish event is handled per mode; OnDestroy unsubscribes using the
        // same mode test.
        if (pd.Mode == Mode.Adventure) {
            advTracker.enabled = true;
            advTracker.FinishedAdventure += OnFinishedAdventure;
        } else {
            advTracker.enabled = false;
            posTracker.FinishedRace += OnFinishedRace;
        }

        var positions = GetPositions().ToList();
        // Player entries beyond the number of grid slots are ignored.
        var players = pd.players.Take(positions.Count()).ToList();

        DetermineCharactersAndVehicles(pd);

        // Sorts descending by tournament points, then by previous position, then humans before AI,
        // then higher id first.
        players.Sort(delegate (PlayerData p1, PlayerData p2) {
            if (p1.tourPlaceholder != p2.tourPlaceholder) {
                return p1.tourPlaceholder > p2.tourPlaceholder ? -1 : 1;
            }
            if (p1.position != p2.position) {
                return p1.position > p2.position ? -1 : 1;
            }
            if (p1.type != p2.type) {
                return p1.type == PlayerType.Human ? -1 : 1;
            }
            if (p1.id != p2.id) {
                return p1.id > p2.id ? -1 : 1;
            }
            return 0;
        });
        // The first sorted player gets the highest position number: with four players the sorted
        // order gets 4, 3, 2, 1, so the last sorted player starts in position 1.
        for (int i = 0; i < players.Count; i++) {
            players[i].position = (players.Count - i);
        }

        // All controllers are created before any is positioned, because the next loop looks them
        // up by player id rather than by sort order.
        foreach (PlayerData player in players) {
            var controller = vehicleControllerPrefab.Instantiate();

            player.hasFinishedRace = false;
            controllers.Add(controller);
            cams.Add(null);
        }

        // Slot index follows sort order; since GetPositions returns the slots reversed, the first
        // sorted player gets the slot with the largest forward offset.
        foreach (Vector3 pos in positions) {
            PlayerData player = players[index];
            Vehicle controller = controllers[player.id];

            // Raised by the collider's height so the vehicle does not start intersecting the
            // ground.
            controller.transform.position = pos + controller.collider.bounds.size.y * Vector3.up;
            controller.transform.localScale = Vector3.one;
            // Vehicles face the reverse of this transform's forward direction.
            controller.transform.rotation = transform.rotation * Quaternion.Euler(new Vector3(0, 180, 0));

            Player p = controller.gameObject.AddComponent<Player>();
            p.id = player.id;
            if (pd.Mode == Mode.Adventure) {
                // In a time-attack adventure only player 0 keeps its Player component enabled; the
                // second slot is the ghost.
                if (pd.CurrentTrack.missionType == MissionType.TimeAttack && player.id != 0) {
                    p.enabled = false;
                }
            }

            GameObject vehicle = CreatePlayerVehicle(pd, player, controller);
            CreatePlayerAvatar(pd, player, vehicle);

            // Both AI and manual driving stay off during the countdown; CountDown enables the
            // right one afterwards.
            AIPathfinding aiController = controller.GetComponent<AIPathfinding>();
            if (aiController) {
                aiController.enabled = false;
            } else {
                controller.GetComponent<AIPathfinding>().enabled = false;
            }
            controller.GetComponent<PlayerController>().enabled = false;

            if (player.type == PlayerType.Human) {
                SetupHumanController(player, controller, vehicle);
            }

            ++index;
        }

        Instantiate(audioListener);

        // One countdown coroutine per player, each given that player's controller by id.
        for (int j = 0; j < players.Count; ++j) {
            StartCoroutine(CountDown(players[j], controllers[players[j].id]));
        }

        PersistentData.Sing.GetComponent<Flurry>().LogEvent(PersistentData.Sing.CurrentTrack.name + " Start");
    }

    /// <summary>
    /// Humans keep their chosen character, vehicle and material indices, and those choices are
    /// removed from the pools. Outside adventures, AI racers draw from what is left, so no design
    /// repeats until a pool runs empty and is refilled; tournament AI with points keep their
    /// earlier picks. In a time-attack adventure with a ghost, the ghost copies player 0's look
    /// into slot 1.
    /// </summary>
    private void DetermineCharactersAndVehicles(PersistentData pd) {
        selectedCharacterMatIndices = new List<int>();
        selectedVehicleMatIndices = new List<int>();
        // Every index later written is a player id, so ids must stay below PlayerCount.
        for (int i = 0; i < PlayerCount; i++) {
            selectedCharacterMatIndices.Add(0);
            selectedVehicleMatIndices.Add(0);
        }

        // Other is excluded so it is never assigned to anyone.
        var charPool = EnumUtil.Values<Character>().Where(c => c != Character.Other).ToList();
        var carPool = EnumUtil.Values<VehicleDesign>().Where(c => c != VehicleDesign.Other).ToList();
        var humans = pd.HumanPlayers;
        var ai = pd.NonHumanPlayers;

        foreach (PlayerData player in humans) {
            selectedCharacterMatIndices[player.id] = player.avatarMaterials[player.Character];
            selectedVehicleMatIndices[player.id] = player.VehicleMaterialIndices[player.Vehicle];
            charPool.Remove(player.Character);
            carPool.Remove(player.Vehicle);
        }
        if (pd.Mode != Mode.Adventure) {
            foreach (PlayerData player in ai) {
                if (!charPool.Any()) {
                    charPool = EnumUtil.Values<Character>().Where(c => c != Character.Other).ToList();
                }
                if (!carPool.Any()) {
                    carPool = EnumUtil.Values<VehicleDesign>().Where(c => c != VehicleDesign.Other).ToList();
                }
                // A non-zero tourPlaceholder means this AI has already scored in the tournament,
                // so it keeps the same character, vehicle and materials.
                if (pd.Mode == Mode.Tournament && player.tourPlaceholder != 0) {
                    player.aiCharacter = player.Character;
                    player.aiVehicle = player.Vehicle;
                    selectedCharacterMatIndices[player.id] = player.avatarMaterials[player.Character];
                    selectedVehicleMatIndices[player.id] = player.VehicleMaterialIndices[player.Vehicle];
                } else {
                    // Random.Range with int arguments excludes the upper bound, so each result is
                    // a valid pool or material index.
                    player.aiCharacter = charPool[Random.Range(0, charPool.Count)];
                    player.aiVehicle = carPool[Random.Range(0, carPool.Count)];
                    selectedCharacterMatIndices[player.id] = Random.Range(0, Prefs.COSTUMES_PER_CHARACTER);
                    selectedVehicleMatIndices[player.id] = Random.Range(0, Prefs.VEHICLE_MAT_COUNT);
                }

                charPool.Remove(player.aiCharacter);
                carPool.Remove(player.aiVehicle);
            }
        } else if (pd.CurrentTrack.missionType == MissionType.TimeAttack && PlayerCount > 1) {
            // The ghost replays player 0's run, so it takes player 0's character, vehicle and
            // materials; slot 1 is written directly because the ghost is the only other player.
            foreach (PlayerData player in ai) {
                PlayerData other = pd.players[0];
                player.aiCharacter = other.Character;
                player.aiVehicle = other.Vehicle;
                selectedCharacterMatIndices[1] = other.avatarMaterials[other.Character];
                selectedVehicleMatIndices[1] = other.VehicleMaterialIndices[other.Vehicle];
            }
        }
    }

    /// <summary>
    /// The CountDown coroutines wait until this has been called.
    /// </summary>
    public void SetAudioController(HKAudioController ac) {
        audioController = ac;
    }

    /// <summary>
    /// Channel 0 carries the music, so setting a new clip replaces whatever track was looping.
    /// </summary>
    public void PlayLoseMusic() {
        audioController.Loop(0, true);
        audioController.SetAudioClip(0, loseMusic, VolumeType.Music, 1.0f);
        audioController.Play(0);
    }

    public void PlayWinMusic() {
        audioController.Loop(0, true);
        audioController.SetAudioClip(0, winMusic, VolumeType.Music, 1.0f);
        audioController.Play(0);
    }

    private void StartMusic() {
        if (!musicPlaying) {
            audioController.Loop(0, true);
            audioController.SetAudioClip(0, trackMusic, VolumeType.Music, 1.0f);
            audioController.Play(0);
            musicPlaying = true;
        }
    }

    /// <summary>
    /// Each player's coroutine idles until the audio controller arrives, then counts up to
    /// Prefs.COUNTDOWN_IN_SECONDS using frame time; time does not advance while the game is paused.
    /// </summary>
    private IEnumerator CountDown(PlayerData player, Vehicle controller) {
        float countdownTime = 0.0f, lastCountdownTime = 0.0f;

        while (audioController == null) {
            yield return new WaitForEndOfFrame();
        }

        audioController.SetVolume(0, VolumeType.FX, PersistentData.Sing.Mode == Mode.Adventure ? 1.0f : 0.25f);
        while (countdownTime < Prefs.COUNTDOWN_IN_SECONDS) {
            if (!IsPaused) {
                // Only player 0 beeps, once each time the running time crosses into a new whole
                // second. At 0.016 s the ceiling goes from 0 to 1 and a beep plays; the next beep
                // plays at 1.0 s, when the ceiling reaches 2.
                if (player.id == 0 && Mathf.CeilToInt(lastCountdownTime) < Mathf.CeilToInt(countdownTime)) {
                    lastCountdownTime = countdownTime;
                    audioController.PlayOneShot(0, countDownBeep1);
                }

                countdownTime += Time.deltaTime;
            }
            yield return null;
        }

        // Only player 0's coroutine starts the race and the music, so each happens once; the music
        // begins one second after the final beep.
        if (player.id == 0) {
            audioController.PlayOneShot(0, countDownBeep2);
            this.Invoke(() => {
                audioController.SetVolume(0, VolumeType.Music, 1.0f);
                StartMusic();
            }, 1.0f);

            if (posTracker.enabled) {
                posTracker.StartRace();
            }
            if (advTracker.enabled) {
                advTracker.StartAdventure();
            }
        }

        var playerController = controller.GetComponent<PlayerController>();
        var aiController = controller.GetComponent<AIPathfinding>();

        // With the countdown over, humans get manual control and AI slots get pathfinding.
        if (player.type == PlayerType.Human) {
            aiController.enabled = false;
            playerController.enabled = true;

            // always record the human's play
            if (pd.Mode == Mode.Adventure) {
                if (pd.CurrentTrack.missionType == MissionType.TimeAttack) {
                    // The recording Ghost is stopped and stored by OnFinishedAdventure.
                    controller.gameObject.AddComponent<Ghost>().mode = GhostMode.Record;
                }
            }
        } else {
            aiController.enabled = true;
            playerController.enabled = false;

            // replace AI with ghost player to play the recorded games
            if (pd.Mode == Mode.Adventure) {
                // In time attack, the AI slot becomes a non-colliding ghost that replays the
                // stored run instead of driving.
                if (pd.CurrentTrack.missionType == MissionType.TimeAttack) {
                    aiController.enabled = false;
                    controller.GetComponent<Vehicle>().enabled = false;
                    controller.gameObject.AddComponent<Ghost>().mode = GhostMode.Play;
                    controller.GetComponentsInChildren<Collider>().ForEach(c => c.enabled = false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the vehicle and positions it relative to this starting position.
    /// </summary>
    /// <param name="controller">The cart controller for the current vehicle.</param>
    /// <param name="player">The player entry in the player data.</param>
    /// <returns>Returns the vehicle.</returns>
    private GameObject CreatePlayerVehicle(PersistentData pd, PlayerData player, Vehicle controller) {
        // Instantiated under the controller's mesh transform so it moves with the controller.
        GameObject vehicle = pd.GetVehicle(player.id).InstantiateToParentLocal(controller.vehicleMeshTransform);
        int vehicleLayer = LayerMask.NameToLayer("Vehicle");
        vehicle.GetComponentsInChildren<Transform>().ForEach(t => t.gameObject.layer = vehicleLayer); // assign to vehicle layer

        // Air vehicles sit at the mesh origin, water vehicles are fitted to the collider, and all
        // others are lowered from their prefab position.
        if (pd.VehicleMode == VehicleMode.Air) {
            vehicle.transform.localPosition = Vector3.zero;
        } else if (pd.VehicleMode == VehicleMode.Water) {

            Bounds vehicleBounds = vehicle.GetBounds();
            Bounds carBounds = controller.collider.bounds;

            // Puts the bottom of the mesh bounds at the collider bottom plus groundOffset.
            // Example: mesh centre 0.5 and extent 0.5 (bottom 0), collider centre 0 and extent 1
            // (bottom -1), offset -0.15 gives 0.5 - 1 + 0 - 0.5 - 0.15 = -1.15, so the mesh bottom
            // lands at -1.15.
            vehicle.transform.localPosition = Vector3.up * (vehicleBounds.extents.y - carBounds.extents.y + carBounds.center.y - vehicleBounds.center.y + groundOffset);

            // The wake trail sits at the collider bottom plus groundOffset, at the rear edge of
            // the collider bounds; this requires the controller to be a WaterVehicleController.
            Vector3 trailLocalPosition = Vector3.up * (-carBounds.extents.y + groundOffset) + Vector3.forward * -carBounds.extents.z;
            (controller as WaterVehicleController).trail.transform.localPosition = trailLocalPosition;
        } else {
            // Adds to the prefab's own local offset, lowering it by three quarters of the
            // character controller radius as well as by groundOffset.
            vehicle.transform.localPosition += Vector3.up * (groundOffset - controller.GetComponent<CharacterController>().radius * 0.75f);
        }
        // Relies on DetermineCharactersAndVehicles having filled the vehicle material index for
        // this player id.
        vehicle.GetComponentsInChildren<Renderer>().ForEach(r => r.material = pd.GetVehicleMaterial(pd.VehicleMode, player.Vehicle, selectedVehicleMatIndices[player.id]));

        // A water mesh is given the vehicle as the child it moves.
        var waterVehicleMesh = controller.vehicleMeshTransform.GetComponent<WaterVehicleMesh>();
        if (waterVehicleMesh) {
            waterVehicleMesh.child = vehicle.transform;
        }

        return vehicle;
    }

    /// <summary>
    /// Creates the avatar and positions it in the vehicle.
    /// </summary>
    /// <param name="pd">The persistent data that contains all our match details.</param>
    /// <param name="player">The player entry in the player data.</param>
    /// <param name="vehicle">The vehicle into which to position the avatar.</param>
    private void CreatePlayerAvatar(PersistentData pd, PlayerData player, GameObject vehicle) {
        // The vehicle must already exist, since the avatar is parented to its AvatarEntryPoint.
        GameObject avatar = pd.GetAvatar(player.id).InstantiateToParentLocal(vehicle.GetComponentInChildren<AvatarEntryPoint>().transform);
        avatar.GetComponentsInChildren<Transform>().ForEach(t => t.gameObject.layer = LayerMask.NameToLayer("Player")); // assign to player layer
        avatar.GetComponentsInChildren<Renderer>().ForEach(r => r.material = pd.GetAvatarMaterial(player.Character, selectedCharacterMatIndices[player.id]));
    }

    /// <summary>
    /// Sets up a human player's camera and controller.
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="controller">Controller.</param>
    /// <param name="vehicle">The vehicle whose parent the camera follows.</param>
    private void SetupHumanController(PlayerData player, Vehicle controller, GameObject vehicle) {
        
        VehicleCameraController cam = vehicleCameraPrefab.Instantiate();

        cam.centerOffset += groundOffset * Vector3.up;
        cams[player.id] = cam;
        // Depth is minus the id, so player 0's camera draws last and ends up on top where views
        // overlap.
        cam.camera.depth = -player.id;
        cam.camera.backgroundColor = skyboxColour;
        cam.vehicle = controller;
        // The target is the controller's mesh transform that holds the vehicle, not the vehicle
        // itself.
        cam.target = vehicle.transform.parent;

        PlayerController control = controller.GetComponent<PlayerController>();
        // The input number equals the player id, so humans are expected to hold the lowest ids.
        control.playerNumber = (uint) player.id;
        ArrangePlayerCamera(player, cam);
    }

    /// <summary>
    /// Arranges the player camera.
    /// </summary>
    /// <param name="player">The player entry in the player data.</param>
    /// <param name="cam">The player camera.</param>
    private static void ArrangePlayerCamera(PlayerData player, VehicleCameraController cam) {
        // Pixel rects start at the bottom-left of the screen and rely on human ids running from 0
        // to count-1. With two humans, id 0 gets the top half and id 1 the bottom half. With
        // three, ids 0 and 1 split the top half left and right and id 2 takes the full-width
        // bottom. With four, id % 2 picks the column and id / 2 the row, so id 3 gets the
        // bottom-right quarter. Any other count, including zero, throws.
        int numHPlayers = pd.HumanPlayers.Count;

        switch (numHPlayers) {
            case 1:
                cam.camera.pixelRect = new Rect(0, 0, Screen.width, Screen.height);
                break;
            case 2:
                cam.camera.pixelRect = new Rect(0, (Screen.height - Screen.height * player.id) * 0.5f, Screen.width, Screen.height * 0.5f);
                break;
            case 3:
                cam.camera.pixelRect = (player.id == 2) ? new Rect(0, 0, Screen.width, Screen.height * 0.5f) : new Rect(Screen.width * (player.id == 0 ? 0 : 1) * 0.5f, Screen.height * 0.5f, Screen.width * 0.5f, Screen.height * 0.5f);
                break;
            case 4:
                cam.camera.pixelRect = new Rect(Screen.width * (player.id % 2) * 0.5f, (Screen.height - Screen.height * Mathf.FloorToInt(player.id / 2f)) * 0.5f, Screen.width * 0.5f, Screen.height * 0.5f);
                break;
            default:
                throw new System.InvalidOperationException(string.Format("Unsupported number of Human players {0}", numHPlayers));
        }
    }

    /// <summary>
    /// Handles the original player finishing the adventure mission.
    /// </summary>
    /// <param name="sender">Object sending the event. The adventure tracker calls the handler.</param>
    /// <param name="e">The adventure state.</param>
    private void OnFinishedAdventure(object sender, EventArgs<AdventureState> e) {
        // Only the first finish event is handled; finishedPlayers doubles as the guard.
        if (finishedPlayers.Count > 0) {
            return;
        }
        // The adventure always follows player 0.
        Vehicle vehicle = controllers[0];
        PlayerController playerController = vehicle.GetComponent<PlayerController>();
        playerController.enabled = false;

        var vehicleCamera = (VehicleCameraController)FindObjectOfType(typeof(VehicleCameraController));
        vehicleCamera.FinishedRace(vehicle);

        AIPathfinding aiController = vehicle.GetComponent<AIPathfinding>();
        if (aiController != null) {
            aiController.enabled = true;
        }

        finishedPlayers.Add(PersistentData.Sing.players[0]);

        // A paused game is resumed and its pause menu hidden before the results are scheduled.
        PauseController pauser = this.Find<PauseController>();
        if (pauser) {
            pauser.UnPause();
            pauser.gameObject.SetActive(false);
        }

        // store the recorded ghost
        if (pd.CurrentTrack.missionType == MissionType.TimeAttack) {
            // Stops and stores the recording that CountDown attached to the human in time attack.
            Ghost ghost = controllers[0].GetComponent<Ghost>();
            ghost.Stop();
            ghost.StoreRecord();
        }

        // The results menu appears three seconds after the finish.
        this.Invoke(OnAllPlayersFinishedRace, 3.0f);
        pd.GetComponent<Flurry>().LogEvent("Adventure " + pd.CurrentTrack.name + " Finished");
    }

    /// <summary>
    /// Handles a player finishing the race.
    /// </summary>
    /// <param name="sender">Object sending the event. The position tracker calls the handler.</param>
    /// <param name="e">The player that finished.</param>
    private void OnFinishedRace(object sender, EventArgs<PlayerData> e) {
        // Runs for each finisher. The finished vehicle is handed to AI, and every camera is told
        // which vehicle finished.
        Vehicle vehicle = controllers[e.Value.id];
        PlayerController playerController = vehicle.GetComponent<PlayerController>();

        VehicleCameraController[] cameras = (VehicleCameraController[])FindObjectsOfType(typeof(VehicleCameraController));

        // disable the player moving
        playerController.enabled = false;
        for (int i = 0; i < cameras.Length; i++) {
            cameras[i].FinishedRace(vehicle);
        }
        // replace controller with AI
        AIPathfinding aiController = vehicle.GetComponent<AIPathfinding>();
        if (aiController != null) {
            aiController.enabled = true;
        }

        // Adds the finishing position minus GameUtility.GetTourWeight of that position to the
        // tournament total that the Awake sort uses for grid order.
        e.Value.tourPlaceholder += e.Value.position - GameUtility.GetTourWeight(e.Value.position);

        // Any position other than first plays the lose music.
        if (e.Value.type == PlayerType.Human) {
            if (e.Value.position > 1) {
                PlayLoseMusic();
            } else {
                PlayWinMusic();
            }
        }

        finishedPlayers.Add(e.Value);
        // Results are scheduled once every human has finished; AI finishers after that still run
        // this handler.
        if (finishedPlayers.Count(p => p.type == PlayerType.Human) == PersistentData.Sing.HumanPlayers.Count) {

            // unpause the game if paused
            PauseController pauser = this.Find<PauseController>();
            if (pauser) {
                pauser.UnPause();
                pauser.gameObject.SetActive(false);
            }

            this.Invoke(OnAllPlayersFinishedRace, 3.0f);
        }

        if (e.Value.type == PlayerType.Human) {
            pd.GetComponent<Flurry>().LogEvent(pd.CurrentTrack.name + " Finished");
        }
    }

    /// <summary>
    /// Handles all players finishin the race by navigating to the race results.
    /// </summary>
    private void OnAllPlayersFinishedRace() {
        // Guards against the scheduled call running more than once.
        if (allPlayersFinished) {
            return;
        }
        allPlayersFinished = true;
        pd.IngameMenu = IngameMenus.Game; // reset current menu
        switch (pd.Mode) {
            case Mode.QuickPlay:
            case Mode.Tournament:
                // navigate to the race results menu
                pd.IngameMenu = IngameMenus.RaceResults;
                break;
            case Mode.Adventure:
                // navigate to the adventure complete menu
                pd.IngameMenu = IngameMenus.MissionResults;
                break;
            default:
                // Modes without a results screen throw.
                throw new System.InvalidOperationException("Invalid mode " + pd.Mode + " for results navigation");
        }
    }

    private void OnDestroy() {
        // Mirrors Awake, which added the race handler only outside adventures; the null checks
        // cover the singleton or the trackers already being destroyed.
        if (posTracker && PersistentData.Sing && PersistentData.Sing.Mode != Mode.Adventure) {
            posTracker.FinishedRace -= OnFinishedRace;
        }
        if (advTracker) {
            advTracker.FinishedAdventure -= OnFinishedAdventure;
        }
    }

    #region Private Methods

    /// <summary>
    /// Lays out the grid in this transform's space, scaled by playerSeparation. Outside adventures,
    /// x centres each row: with 4 per row, i = 0..3 give -1.5, -0.5, 0.5 and 1.5, and i = 4 starts
    /// again at -1.5, while z grows by one per player, which staggers every slot. In adventures
    /// every slot sits on the centre line at distFromFinishLine.
    /// </summary>
    private IEnumerable<Vector3> GetPositions() {
        float playersPerRow = this.playersPerRow;
        var positions = new List<Vector3>(PlayerCount);
        for (int i = 0; i < PlayerCount; ++i) {
            float x = PersistentData.Sing && PersistentData.Sing.Mode == Mode.Adventure ? 0.0f : (i % playersPerRow) - playersPerRow * 0.5f + 0.5f;
            float z = distFromFinishLine + ((PersistentData.Sing && PersistentData.Sing.Mode == Mode.Adventure) ? 0 : i);
            // Because x multiplies Vector3.left, a negative x moves the slot to the right.
            positions.Add(transform.position + transform.TransformDirection(z * Vector3.forward + x * Vector3.left) * playerSeparation);
        }

        // Reversed so the first slot is the one with the largest forward offset.
        positions.Reverse();
        return positions;
    }

    #endregion
}
