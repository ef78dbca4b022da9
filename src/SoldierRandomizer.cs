/*
 * Dresses a soldier once at start. It decides naked or clothed by nakedChance, then picks a random
 * race, head, torso and arm materials, a leg material and optionally a helmet. It may also turn
 * the soldier to a random yaw, then removes itself. The chosen combination sets the Soldier
 * component's isRambo flag.
 */
using System;
using UnityEngine;

public class SoldierRandomizer : MonoBehaviour
{
    [Serializable]
    public class racetype
    {
        public Material[] headMaterials;
        public Material[] torsoMaterials;
        public Material[] armMaterials;
    }

    public bool rotateRandom;
    public bool randomHatless;
    public Renderer head;
    public Renderer torso;
    public Renderer[] arms;
    public Renderer[] legs;
    public Renderer helmet;
    public racetype[] race;
    public Material[] legMaterials;
    public Material[] helmetMaterials;
    public Mesh[] helmetMeshes;
    public float nakedChance;
    bool isNaked;
    int randomRace;
    // Use this for initialization
    void Start()
    {
        float rnd = UnityEngine.Random.Range(0f, 100f);
        // nakedChance is a percentage because rnd is uniform in 0..100. For example, 25 gives
        // about a 25% chance of being naked, and 100 always does.
        if (nakedChance >= rnd)
        {
            isNaked = true;
        }
        else
        {
            isNaked = false;
        }
        Randomize();
        if (rotateRandom)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, UnityEngine.Random.Range(0f, 360f), transform.eulerAngles.z);
        }
        // Destroys only this component; the soldier keeps its chosen look.
        Destroy(GetComponent<SoldierRandomizer>());
    }
    public void Randomize()
    {
        // With no races nothing changes, so the renderers keep their materials and isRambo is not
        // touched.
        if (race.Length == 0)
        {
            return;
        }
        randomRace = UnityEngine.Random.Range(0, race.Length);
        int randomHead = UnityEngine.Random.Range(0, race[randomRace].headMaterials.Length);
        int randomTorso;
        int randomArm;
        if (!isNaked)
        {
            // Torso and arm index 0 is reserved for naked soldiers, so clothed torsos and arms
            // start at 1. A race with only one such material makes Range(1, 1) return 1, which is
            // out of range.
            randomTorso = UnityEngine.Random.Range(1, race[randomRace].torsoMaterials.Length);
            randomArm = UnityEngine.Random.Range(1, race[randomRace].armMaterials.Length);
        }
        else
        {
            // Naked soldiers always use index 0 of their race's torso and arm arrays.
            randomTorso = 0;
            randomArm = 0;
        }

        int randomLeg = UnityEngine.Random.Range(0, legMaterials.Length);

        int randomHelmet;
        if (randomHatless)
        {
            // Integer Range excludes the upper bound, so starting at -1 adds one extra outcome
            // meaning no helmet. With 3 helmet materials, -1..2 gives a 1 in 4 chance of being
            // hatless.
            randomHelmet = UnityEngine.Random.Range(-1, helmetMaterials.Length);
        }
        else
        {
            randomHelmet = UnityEngine.Random.Range(0, helmetMaterials.Length);
        }
        head.material = race[randomRace].headMaterials[randomHead];
        torso.material = race[randomRace].torsoMaterials[randomTorso];
        foreach (Renderer r in arms)
        {
            r.material = race[randomRace].armMaterials[randomArm];
        }
        foreach (Renderer r in legs)
        {
            r.material = legMaterials[randomLeg];
        }
        if (randomHelmet >= 0)
        {
            // The helmet mesh is chosen separately from the material index. Both are instantiated
            // as copies, so each soldier's helmet has its own mesh and material instances.
            Mesh newHelmet = (Mesh)UnityEngine.Object.Instantiate(helmetMeshes[UnityEngine.Random.Range(0, helmetMeshes.Length)]);
            helmet.GetComponent<MeshFilter>().sharedMesh = newHelmet;
            helmet.material = (Material)UnityEngine.Object.Instantiate(helmetMaterials[randomHelmet]);
            helmet.enabled = true;
        }
        else
        {
            helmet.enabled = false;
        }
        Soldier soldier = gameObject.GetComponent<Soldier>();
        if (soldier)
        {
            // isRambo needs all four conditions: no helmet, naked, race 0 and head 4. Without
            // randomHatless, randomHelmet is never -1, so the flag stays false.
            if (randomHelmet == -1 && isNaked && randomRace == 0 && randomHead == 4)
            {
                soldier.isRambo = true;
            }
            else
            {
                soldier.isRambo = false;
            }
        }
    }
}
