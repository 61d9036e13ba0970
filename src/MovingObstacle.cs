/*
 * Moves an obstacle back and forth between two endpoints each physics step, reversing once
 * WiiUMath.SquareDistance to the current target drops below 5. There is no turning. moveTowards1
 * is public, so the starting direction can be set in the inspector.
 */
using UnityEngine;

public class MovingObstacle : HKBehaviour
{
    public Transform endpoint1;
    public Transform endpoint2;
    public Transform obstacleTransform;
    public float speed = 3f;
    public bool moveTowards1 = true;

    protected override void OnFixedUpdate()
    {
        if (moveTowards1)
        {
            // With speed 3 and a 0.02 s step, it moves 0.06 units toward the endpoint per physics
            // frame.
            obstacleTransform.position += (endpoint1.position - obstacleTransform.position).normalized * speed * Time.deltaTime;
            if (WiiUMath.SquareDistance(obstacleTransform.position, endpoint1.position) < 5f)
                moveTowards1 = !moveTowards1;
        }
        else
        {
            obstacleTransform.position += (endpoint2.position - obstacleTransform.position).normalized * speed * Time.deltaTime;
            if (WiiUMath.SquareDistance(obstacleTransform.position, endpoint2.position) < 5f)
                moveTowards1 = !moveTowards1;
        }
    }
}
