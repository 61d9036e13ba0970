using UnityEngine;
using System.Collections;

/// <summary>
/// Shuttles an obstacle between two endpoints, turning 180 degrees about the vertical axis at each
/// end. One looping coroutine moves it every physics step, and stops moving it while a turn or the
/// game pause is in progress.
/// </summary>
public class FlyingObstacle : HKBehaviour
{
    public Transform endpoint1;
    public Transform endpoint2;
    public Transform obstacleTransform;
    public float speed = 3f;
    public float turnSpeed = 180;    
    private bool moveTowards1 = true;
    private bool isTurning = false;
    private bool isPaused = false;

    public void Start()
    {
        StartCoroutine("AnimationCoroutine");
    }

    IEnumerator AnimationCoroutine()
    {
        while (true)
        {
            if (!isTurning && !isPaused)
            {
                if (moveTowards1)
                {
                    obstacleTransform.position += (endpoint1.position - obstacleTransform.position).normalized * speed * Time.deltaTime;
                    // Arrival is when WiiUMath.SquareDistance returns less than 5. The target then
                    // flips and TurnAround starts, which sets isTurning on its first step and so
                    // halts movement.
                    if (WiiUMath.SquareDistance(obstacleTransform.position, endpoint1.position) < 5f)
                    {
                        moveTowards1 = !moveTowards1;
                        StartCoroutine("TurnAround");
                    }
                }
                else
                {
                    obstacleTransform.position += (endpoint2.position - obstacleTransform.position).normalized * speed * Time.deltaTime;
                    if (WiiUMath.SquareDistance(obstacleTransform.position, endpoint2.position) < 5f)
                    {
                        moveTowards1 = !moveTowards1;
                        StartCoroutine("TurnAround");
                    }

                }
            }                
            // Runs once per physics step, so Time.deltaTime matches the fixed step.
            yield return new WaitForFixedUpdate();
        }
    }

    protected override void OnPause(PauseController controller)
    {
        isPaused = true;
    }

    protected override void OnPlay(PauseController controller)
    {
        isPaused = false;
    }

    /// <summary>
    /// Rotates in steps of fixedDeltaTime times turnSpeed until the total reaches 180. With
    /// turnSpeed 180 and a 0.02 s step that is 3.6 degrees a step, 50 steps, about one second. The
    /// last step is not clamped, so the total can exceed 180 by up to one step.
    /// </summary>
    IEnumerator TurnAround()
    {        
        float totalRotation = 0;
        isTurning = true;
        
        while (totalRotation < 180)
        {
            totalRotation += Time.fixedDeltaTime * turnSpeed;
            obstacleTransform.RotateAround(obstacleTransform.position, Vector3.up, Time.fixedDeltaTime * turnSpeed);            
            yield return new WaitForFixedUpdate();
        }        
        isTurning = false;
    }
}
