using UnityEngine;

/// <summary>
/// Scrolls the water material's texture every frame and, with waves on, advances a wave offset
/// pushed to the shader. The getters read wave settings back from the material so other code can
/// use the same values the shader uses.
/// </summary>
public class AnimateWaterTexture : HKBehaviour {

    public Material waterMaterial;
    public bool hasWaves;
    public Vector2 speed;

    public float waveSpeed;
    public float waveOffset;
    public MeshFilter waterMeshFilter;
    public Vector2 minBoundsWorld = Vector2.zero;
    public Vector2 maxBoundsWorld = Vector2.zero;


    public Vector2 GetMeshCoord(Vector3 coord)
    {
        // The point is taken into the object's local space; the x and z of the result are returned
        // as a 2D coordinate.
        Vector3 localCoord = transform.worldToLocalMatrix.MultiplyPoint3x4(coord);

        return new Vector2(localCoord.x, localCoord.z);
    }

    protected override void OnUpdate() 
    {
        // speed is in texture units per second: (0.1, 0) shifts the texture a tenth of its width
        // each second.
        waterMaterial.mainTextureOffset += speed * Time.deltaTime;
        
        if (hasWaves)
        {
            // waveOffset grows without bound while the game runs; GetWaveOffset reads back the
            // value last pushed to the shader.
            waveOffset += Time.deltaTime * waveSpeed;
            waterMaterial.SetFloat("_WaveOffset", waveOffset);
        }
    }

    public float GetWaveDirectionX()
    {
        return waterMaterial.GetFloat("_WaveDirectionX");
    }

    public float GetWaveDirectionZ()
    {
        return waterMaterial.GetFloat("_WaveDirectionZ");
    }

    public float GetWaveFrequency()
    {
        return waterMaterial.GetFloat("_WaveFrequency");
    }

    public float GetWaveOffset()
    {
        return waterMaterial.GetFloat("_WaveOffset");
    }

    public float GetWaveSpeed()
    {
        return waterMaterial.GetFloat("_WaveSpeed");
    }

    public float GetMaxWaveHeight()
    {
        return waterMaterial.GetFloat("_WaveHeight");
    }
}
