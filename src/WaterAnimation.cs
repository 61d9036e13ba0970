/*
 * Scrolls the shared material's texture: the x offset grows by speed per second and the y offset
 * follows its sine.
 */
using UnityEngine;

public class WaterAnimation : HKBehaviour
{
    public float speed;
    private float textureOffset;

    protected override void OnUpdate()
    {
        textureOffset += speed * Time.deltaTime;
        renderer.sharedMaterial.mainTextureOffset = new Vector2(textureOffset,Mathf.Sin(textureOffset));
    }
}
