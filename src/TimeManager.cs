using UnityEngine;
using System;

/// <summary>
/// The lives timer, kept across scenes. Lives come back on the wall clock (DateTime.Now), so time
/// spent away counts too; the menu runs at timeScale 0.1 and pause at 0.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance { get; private set; }

    /// <summary>
    /// Seconds for one life to come back.
    /// </summary>
    public int LifeRegenerationTime = 600;

    /// <summary>
    /// Seconds left to the next life.
    /// </summary>
    public float Counter;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        Counter = 0f;
        if (User.Lifes >= User.MaxLifes)
        {
            return;
        }
        while (DateTime.Now >= User.NextLifeDate && User.Lifes < User.MaxLifes)
        {
            User.Lifes++;
            User.NextLifeDate = User.NextLifeDate.AddSeconds(LifeRegenerationTime);
        }
        if (User.Lifes < User.MaxLifes)
        {
            Counter = Mathf.Max(0f, (float)(User.NextLifeDate - DateTime.Now).TotalSeconds);
        }
    }
}
