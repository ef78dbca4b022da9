/*
 * Simulates the helicopter's winch rope and carries one cargo at a time. The rope is a chain of
 * physics segments, drawn by a LineRenderer from the helicopter through each segment, plus the
 * hook once cargo is attached. While empty, the first segment is kinematic and pinned under the
 * helicopter. Touching a Cargo-tagged object joins it with a FixedJoint and lets the rope hang
 * from the helicopter's rigidbody. SetFree drops the cargo, and DetachOnDeath also returns it to
 * its start pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CargoCollector : MonoBehaviour
{
    public Transform[] ropes;

    public Transform hookModel;

    private LineRenderer lR;

    private Transform tr;

    private Transform htr;

    private bool taken;

    private bool ropeConnected;

    private Rigidbody rR;

    private CharacterJoint rJ;

    /// <summary>
    /// Empty object parented to the helicopter, placed at the first segment's starting position.
    /// </summary>
    private Transform heliJoint;

    private Transform renderTransform;

    /// <summary>
    /// Sideways offset of the rope's top, along the helicopter model's right axis.
    /// </summary>
    private float side;

    private UnityEngine.Transform oTr;

    private Vector3 kicsithatrebb = new Vector3(0f, 0f, 0.2f);

    private float originalMass;

    private Cargo cargo;
    private FixedJoint cargoJoint;

    private void Start()
    {
        this.tr = base.transform;
        this.htr = CGame.gameManager.helicopter.transform;
        this.renderTransform = CGame.gameManager.helicopter.transform.FindChild("playable");
        this.lR = base.gameObject.GetComponent<LineRenderer>();
        this.lR.SetVertexCount(this.ropes.Length + 1);
        for (int i = 0; i < this.ropes.Length + 1; i++)
        {
            this.lR.SetPosition(i, Vector3.zero);
        }
        if (CGame.gameManager.mission.Mode == Mission.eMissionMode.Cargo)
        {
            CGame.gameManager.hud.SetHeliMax(1);
        }
        this.rR = this.ropes[0].GetComponent<Rigidbody>();
        this.rJ = this.ropes[0].GetComponent<CharacterJoint>();
        this.taken = false;
        // Set to true so the first Update sees a mismatch with taken and applies the detached
        // state once.
        this.ropeConnected = true;
        if (!this.heliJoint)
        {
            this.heliJoint = new GameObject("HeliJoint").transform;
            this.heliJoint.parent = this.htr;
            this.heliJoint.position = this.rR.transform.position;
        }
    }

    public void SetSide(float value)
    {
        this.side = value;
        this.htr = CGame.gameManager.helicopter.transform;
        this.renderTransform = CGame.gameManager.helicopter.transform.FindChild("playable");
        // Hangs the top segment 0.8 units below the helicopter, offset by side. The lower segments
        // are then lined up under it on x.
        this.ropes[0].position = this.htr.position - this.renderTransform.up * 0.8f + this.renderTransform.right * this.side;
        for (int i = 1; i < this.ropes.Length; i++)
        {
            Vector3 position = this.ropes[i].position;
            position.x = this.ropes[0].position.x;
            this.ropes[i].position = position;
        }
    }

    private void Update()
    {
        // The rope removes itself once the helicopter's playable model is gone.
        if (!this.renderTransform)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        if (this.taken)
        {
            // ropeConnected records the last applied state, so the joint and kinematic changes
            // happen only when taken flips, not every frame.
            if (!this.ropeConnected)
            {
                this.rJ.connectedBody = this.htr.GetComponent<Rigidbody>();
                this.rR.isKinematic = false;
                this.ropeConnected = true;
            }
        }
        else
        {
            if (this.ropeConnected)
            {
                this.rJ.connectedBody = null;
                this.rR.isKinematic = true;
                this.rR.transform.rotation = Quaternion.identity;
                this.ropeConnected = false;
            }
            // Re-pinned every frame while empty, since a kinematic segment doesn't follow the
            // helicopter on its own.
            this.ropes[0].position = this.htr.position - this.renderTransform.up * 0.8f + this.renderTransform.right * this.side;
        }
        // Vertex 0 is the helicopter and vertex i is segment i-1. With 4 segments the hook goes at
        // vertex 5, which exists only after OnTriggerEnter has raised the count to 6.
        this.lR.SetPosition(0, this.htr.position);
        for (int i = 1; i < this.ropes.Length + 1; i++)
        {
            this.lR.SetPosition(i, this.ropes[i - 1].position);
        }
        if (this.taken)
        {
            this.lR.SetPosition(this.ropes.Length + 1, this.hookModel.position);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The taken check keeps a second crate from attaching. Retagging this crate to SavedCargo
        // below stops it from matching again.
        if (other.gameObject.tag == "Cargo" && !this.taken)
        {
            this.ropes[this.ropes.Length - 1].rotation = other.transform.rotation;
            this.ropes[this.ropes.Length - 1].position = other.transform.position + other.GetComponent<Cargo>().FixingPoint;
            this.hookModel.position = this.ropes[this.ropes.Length - 1].position;
            this.lR.SetVertexCount(this.ropes.Length + 2);
            this.hookModel.parent = other.transform;
            this.hookModel.position = this.ropes[this.ropes.Length - 1].position;
            // The joint lives on the cargo and connects to this object's rigidbody, so SetFree and
            // DetachOnDeath reach the cargo through it.
            this.cargoJoint = other.gameObject.AddComponent<FixedJoint>();
            this.cargoJoint.connectedBody = base.GetComponent<Rigidbody>();
            this.cargo = other.gameObject.GetComponent<Cargo>();
            List<GameObject> list = this.cargo.safeZones;
            for (int i = 0; i < list.Count; i++)
            {
                list[i].GetComponent<SafeZone>().SetHighlighted();
            }
            if (this.cargo.Helper != null)
            {
                this.cargo.Helper.SetActive(false);
            }
            other.tag = "SavedCargo";
            CGame.cameraManager.ResetTarget();
            // Setting taken makes the next Update connect the top segment to the helicopter's
            // rigidbody and hand it over to physics.
            CGame.gameManager.CargoOnHeli();
            this.taken = true;
        }
    }

    /// <summary>
    /// Releases the cargo but leaves cargoJoint on it; only DetachOnDeath destroys the joint.
    /// </summary>
    public void SetFree()
    {
        this.taken = false;
        this.hookModel.parent = this.ropes[this.ropes.Length - 1];
        this.hookModel.localPosition = Vector3.zero;
        if (cargoJoint)
        {
            // cargoJoint is a component on the cargo, so this unparents the cargo object.
            cargoJoint.transform.parent = null;
            cargoJoint.GetComponent<Rigidbody>().isKinematic = false;
            cargoJoint.GetComponent<Rigidbody>().detectCollisions = true;
        }
        if (this.cargo)
        {
            for (int i = 0; i < this.cargo.safeZones.Count; i++)
            {
                this.cargo.safeZones[i].GetComponent<SafeZone>().ClearHighlighted();
            }
            this.cargo = null;
        }
        this.lR.SetVertexCount(this.ropes.Length + 1);
    }

    public void DetachOnDeath(Vector3 pos)
    {
        this.SetFree();

        if (cargoJoint)
        {
            // Uses oTr when it is set, otherwise the object that carries the joint.
            Transform cargoTransform = (oTr != null ? oTr : cargoJoint.transform);
            if (cargoTransform != null)
            {

                Bounds b = cargoTransform.gameObject.GetComponent<Collider>().bounds;
                // Restoring the Cargo tag lets OnTriggerEnter pick the crate up again.
                cargoTransform.tag = "Cargo";

                if (cargoJoint != null)
                    cargoJoint.connectedBody = null;

                cargoTransform.GetComponent<Rigidbody>().velocity = Vector3.zero;

                Cargo c2 = cargoTransform.gameObject.GetComponent<Cargo>();
                cargoTransform.rotation = c2.startRot;
                // Returns the crate to the pose Cargo recorded in its Start. Destroy then removes
                // the joint at the end of the frame.
                cargoTransform.position = c2.startPos;
                if (cargoJoint != null)
                    UnityEngine.Object.Destroy(cargoJoint);
            }
        }
    }

    public bool IsTaken()
    {
        return this.taken;
    }
}
