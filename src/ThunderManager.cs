/*
 * Holds dark and thunder lightmap textures, a real-time light and the snow and sand flags, and
 * caches its own ParticleSystem as rain in Awake.
 */
using UnityEngine;

public class ThunderManager : MonoBehaviour
{
    public Texture2D[] darkTextures;
    public Texture2D[] thunderTextures;
    public Light realTimeLight;

    LightmapData[] darkLightmaps;
    LightmapData[] thunderLightmaps;

    [HideInInspector]
    public ParticleSystem rain;

    [Space(8)]
    public bool snow;
    public bool sand;
    bool shoot;

    void Awake()
    {
        rain = GetComponent<ParticleSystem>();
    }

    // Use this for initialization
    void Start()
    {
    }
}
