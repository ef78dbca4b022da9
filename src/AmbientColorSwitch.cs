/*
 * When a Player-tagged collider enters the trigger, blends the scene's ambient light toward the
 * configured color over about one second, driven from Update.
 */
using UnityEngine;

public class AmbientColorSwitch : MonoBehaviour
{
    public Color color;

    private bool switching = false;
    private float timer = 0;
    private Color currentColor;

    void Start()
    {
        timer = 0f;
        switching = false;
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.CompareTag("Player"))
            ChangeAC();
    }

    private void Update()
    {
        if (switching)
        {
            timer = timer + Time.deltaTime;
            if (timer >= 1)
                switching = false;
            currentColor = RenderSettings.ambientLight;
            // Each frame lerps from the already-blended color with a growing timer, so the change
            // eases in. On the frame the timer reaches 1, the result is exactly color.
            RenderSettings.ambientLight = Color.Lerp(currentColor, color, timer);
        }
    }

    void ChangeAC()
    {
        timer = 0;
        switching = true;
    }
}
