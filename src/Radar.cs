using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The HUD's radar: one entry per tracked world object, with its relation and highlight, each
/// shown by a blip under the radar that follows the object relative to the helicopter. radarMode
/// picks what shows: the targets, the landing zones, or both in turn.
/// </summary>
public class Radar : MonoBehaviour
{
    class RadarObject
    {
        public Transform target;
        public eRelation relation;
        public bool highlighted;
        public GameObject blip;
    }

    public eRadarMode radarMode = eRadarMode.eRM_ShowTargets;
    /// <summary>
    /// World distance at the radar's rim, the rim's radius on screen, and the seconds each half of
    /// the alternating mode lasts.
    /// </summary>
    const float range = 150f;
    const float radius = 50f;
    const float alternatingPeriod = 1f;

    List<RadarObject> objects = new List<RadarObject>();
    Dictionary<GameObject, eRelation> relations = new Dictionary<GameObject, eRelation>();

    RadarObject Get(Transform t)
    {
        if (t == null)
            return null;
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].target == t)
                return objects[i];
        }
        return null;
    }

    public void Add(GameObject go, eRelation relation)
    {
        if (go == null)
            return;
        eRelation remembered;
        if (relations.TryGetValue(go, out remembered))
        {
            relations.Remove(go);
            relation = remembered;
        }
        RadarObject o = Get(go.transform);
        if (o != null)
        {
            if (o.relation != eRelation.eR_WantedEnemy)
                o.relation = relation;
            return;
        }
        o = new RadarObject();
        o.target = go.transform;
        o.relation = relation;
        o.blip = new GameObject("blip_" + go.name);
        o.blip.transform.SetParent(transform, false);
        objects.Add(o);
    }

    public void Remove(Transform t)
    {
        RadarObject o = Get(t);
        if (o == null)
            return;
        Destroy(o.blip);
        objects.Remove(o);
    }

    /// <summary>
    /// Highlighting an object that is not tracked yet (a base zone at the mission's end) puts it on
    /// the radar as neutral.
    /// </summary>
    public void HighLight(Transform t, bool on)
    {
        RadarObject o = Get(t);
        if (o == null && on && t != null)
        {
            Add(t.gameObject, eRelation.eR_Neutral);
            o = Get(t);
        }
        if (o != null)
            o.highlighted = on;
    }

    public void HighlightEnemies()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].relation == eRelation.eR_Enemy || objects[i].relation == eRelation.eR_WantedEnemy)
                objects[i].highlighted = true;
        }
    }

    /// <summary>
    /// An object not tracked yet keeps this relation for its Add.
    /// </summary>
    public void SetRelation(GameObject go, eRelation relation)
    {
        if (go == null)
            return;
        RadarObject o = Get(go.transform);
        if (o != null)
            o.relation = relation;
        else
            relations[go] = relation;
    }

    public GameObject GetRadarObject(Transform t)
    {
        RadarObject o = Get(t);
        return o != null ? o.blip : null;
    }

    public GameObject GetFirstHighlighted(eRelation relation)
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].target && objects[i].highlighted && objects[i].relation == relation)
                return objects[i].blip;
        }
        return null;
    }

    public GameObject GetFirstGameObjectByRelation(eRelation relation)
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].target && objects[i].relation == relation)
                return objects[i].target.gameObject;
        }
        return null;
    }

    void LateUpdate()
    {
        objects.RemoveAll(o =>
        {
            if (o.target)
                return false;
            Destroy(o.blip);
            return true;
        });
        if (CGame.gameManager == null || CGame.gameManager.helicopter == null)
            return;
        Vector3 center = CGame.gameManager.helicopter.transform.position;
        bool showZones = radarMode == eRadarMode.eRM_ShowLandingZone ||
                         (radarMode == eRadarMode.eRM_Alternating && (int)(Time.unscaledTime / alternatingPeriod) % 2 == 1);
        for (int i = 0; i < objects.Count; i++)
        {
            RadarObject o = objects[i];
            bool isZone = o.target.GetComponent<SafeZone>() != null;
            o.blip.SetActive(o.target.gameObject.activeInHierarchy && isZone == showZones);
            Vector3 d = (o.target.position - center) / range;
            if (d.magnitude > 1f)
                d = d.normalized;
            o.blip.transform.localPosition = new Vector3(d.x * radius, d.y * radius, 0f);
        }
    }
}
