/*
 * A spawned enemy soldier that runs away from the helicopter on the ground plane with a randomly
 * chosen run animation. It removes itself after being off screen for 3 seconds.
 */
using UnityEngine;

public class Vietcong : MonoBehaviour
{
    private Transform tr;

    private Rigidbody rb;

    private Quaternion nR;

    private Transform trP;

    public float timer;

    private Vector3 mHP;

    private Vector3 mTr;

    public AnimationClip[] animRun;

    public Renderer torso;

    private void Start()
    {
        this.tr = base.transform;
        this.rb = base.GetComponent<Rigidbody>();
        base.gameObject.GetComponent<Animation>().Play(this.animRun[Random.Range(0, this.animRun.Length)].name);
    }

    private void Update()
    {
        this.mHP = new Vector3(CGame.gameManager.helicopter.transform.position.x, 0f, CGame.gameManager.helicopter.transform.position.z);
        this.mTr = new Vector3(this.tr.position.x, 0f, this.tr.position.z);
        // The look direction points from the helicopter toward the soldier, so it faces away, and
        // Translate then moves it forward at 1 unit per second.
        this.nR = Quaternion.LookRotation(this.mTr - this.mHP);
        this.tr.rotation = Quaternion.Slerp(this.tr.rotation, this.nR, Time.deltaTime);
        this.tr.Translate(Vector3.forward * Time.deltaTime);
    }

    private void OnBecameInvisible()
    {
        // Becoming visible again within the 3 seconds cancels this in OnBecameVisible.
        base.Invoke("Hide", 3f);
    }

    private void OnBecameVisible()
    {
        base.CancelInvoke("Hide");
    }

    private void Hide()
    {
        base.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
