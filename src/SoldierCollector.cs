using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A trigger volume with seats: the helicopter's hold, its fast-rope collectors, a cage or an
/// enemy convoy. A seat is taken while its position holds a soldier, so the counts stay right when
/// other code moves soldiers away. Only the helicopter's own collectors report pick-ups and saves to
/// the GameManager.
/// </summary>
public class SoldierCollector : MonoBehaviour
{
    [Serializable]
    public class Slot
    {
        public Transform position;
        /// <summary>
        /// The seated soldier stands (true) or sits.
        /// </summary>
        public bool stand;

        public bool isTaken
        {
            get { return position != null && position.childCount > 0; }
        }

        internal Soldier soldier
        {
            get { return isTaken ? position.GetChild(0).GetComponent<Soldier>() : null; }
        }
    }

    public Slot[] slots;
    /// <summary>
    /// Seconds between two soldiers leaving in a zone.
    /// </summary>
    const float unloadInterval = 0.5f;

    IEnumerator saving;

    public bool isEmpty
    {
        get
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].isTaken)
                    return false;
            }
            return true;
        }
    }

    public bool isFull
    {
        get
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (!slots[i].isTaken)
                    return false;
            }
            return true;
        }
    }

    bool IsHelicopterCollector()
    {
        if (CGame.gameManager == null || CGame.gameManager.helicopter == null)
            return false;
        Helicopter h = CGame.gameManager.helicopter;
        return h.soldierCollector == this || h.ropeSoldierCollector1 == this || h.ropeSoldierCollector2 == this;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Soldier" || isFull)
            return;
        Soldier soldier = other.GetComponent<Soldier>();
        if (soldier == null)
            return;
        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i].isTaken && slots[i].position != null)
            {
                soldier.GrabSlot(slots[i].stand, slots[i].position);
                if (IsHelicopterCollector())
                    CGame.gameManager.SoldierOnHeli();
                return;
            }
        }
    }

    public bool containsValidSoldiers(GameObject zone)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            Soldier s = slots[i].soldier;
            if (s != null && s.IsValidSafeZone(zone))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Unloads, one after another, every seated soldier that may go to this zone. A call while the
    /// unloading runs does nothing.
    /// </summary>
    public void StartSave(Transform zone)
    {
        if (saving == null)
        {
            // Set before it starts: a routine with nothing to unload ends inside StartCoroutine.
            saving = Save(zone);
            StartCoroutine(saving);
        }
    }

    IEnumerator Save(Transform zone)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            Soldier s = slots[i].soldier;
            if (s == null || !s.IsValidSafeZone(zone.gameObject))
                continue;
            s.BeSaved(zone);
            if (IsHelicopterCollector())
                CGame.gameManager.SoldierSaved(s);
            yield return new WaitForSeconds(unloadInterval);
        }
        saving = null;
    }

    public void CancelSave()
    {
        if (saving != null)
            StopCoroutine(saving);
        saving = null;
    }

    public void DropSoldiers()
    {
        CancelSave();
        for (int i = 0; i < slots.Length; i++)
        {
            Soldier s = slots[i].soldier;
            if (s != null)
                s.Eject();
        }
    }

    /// <summary>
    /// Frees every captive before the first yield: the owner switches itself off right after.
    /// </summary>
    public IEnumerator EmptySlots(Transform owner)
    {
        CancelSave();
        for (int i = 0; i < slots.Length; i++)
        {
            Soldier s = slots[i].soldier;
            if (s != null)
                s.SavedFromConvoy();
        }
        yield break;
    }
}
