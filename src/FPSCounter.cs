/*
 * Counts frames over intervals of at least interval seconds and shows the frames per second as an
 * on-screen label that survives scene loads.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    private int frames;

    private float fps;

    public float interval = 0.2f;

    /// <summary>
    /// Starting at float.MaxValue makes the first Update record a near-zero reading and start the
    /// first real interval.
    /// </summary>
    private float time = float.MaxValue;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        this.frames++;
        this.time += Time.deltaTime;
        if (this.time > this.interval)
        {
            this.fps = this.frames / this.time;
            this.time = 0f;
            this.frames = 0;
        }
    }

    private void OnGUI()
    {
        GUILayout.Label("FPS: " + this.fps);
    }
}
