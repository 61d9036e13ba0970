using UnityEngine;
using System.Collections;

/// <summary>
/// An obstacle that falls, hits something, then respawns at its parent's position to fall again. On
/// impact by collision or trigger, it plays the water or ground sound and spawns the matching
/// particle. The coroutine then hides it and stops it falling for waitTime before resetting it.
/// SetAudioController must be called before the first impact.
/// </summary>
public class FallingObstacle : HKBehaviour {
    
    public float waitTime = 2f;
    public float fallingSpeed = 5f;
    public AudioClip waterAudio;
    public AudioClip groundAudio;
    private HKAudioController audioController;
    public bool overWater;
    public GameObject mesh;
    public GameObject splashParticle;
    public GameObject groundParticle;
    private bool falling = true;
    private Transform cachedTransform;
    private Transform parentTransform;

    public void Start()
    {
        cachedTransform = transform;
        parentTransform = cachedTransform.parent;
    }

    IEnumerator StartAnimationCoroutine()
    {        
        // Disabling the collider first stops further hits from restarting the coroutine during the
        // wait.
        collider.enabled = false;        
        mesh.SetActive(false);
        falling = false;
        yield return new WaitForSeconds(waitTime);
        // Each cycle restarts from the parent's position, so the parent sets the drop point.
        cachedTransform.position = parentTransform.position;
        mesh.SetActive(true);
        falling = true;
        collider.enabled = true;     
    }

    /// <summary>
    /// Translate defaults to local space, so "down" follows the obstacle's rotation. Time.deltaTime
    /// here is the fixed step: fallingSpeed 5 with a 0.02 s step moves 0.1 units per physics frame.
    /// </summary>
    protected override void OnFixedUpdate()
    {
        if(falling)
            cachedTransform.Translate(Vector3.down * fallingSpeed * Time.deltaTime);
    }

    public void SetAudioController(HKAudioController ac)
    {
        audioController = ac;
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (overWater)
        {
            audioController.PlayOneShot(0, waterAudio);
            // Particles spawn at the first contact point of the collision.
            Instantiate(splashParticle, collision.contacts[0].point, Quaternion.identity);
        }
        else 
        {
            audioController.PlayOneShot(0, groundAudio);
            Instantiate(groundParticle, collision.contacts[0].point, Quaternion.identity);
        }
        StartCoroutine("StartAnimationCoroutine");
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (overWater)
        {
            audioController.PlayOneShot(0, waterAudio);
            // A trigger gives no contact point, so the particle spawns half the collider's height
            // below the centre. For example, centre y 10 and height 4 gives y 8.
            Instantiate(splashParticle, new Vector3(cachedTransform.position.x, cachedTransform.position.y - this.collider.bounds.size.y / 2, cachedTransform.position.z), Quaternion.identity);
        }
        else
        {
            audioController.PlayOneShot(0, groundAudio);
            Instantiate(groundParticle, new Vector3(cachedTransform.position.x, cachedTransform.position.y - this.collider.bounds.size.y / 2, cachedTransform.position.z), Quaternion.identity);
        }
        StartCoroutine("StartAnimationCoroutine");
        
    }
}
