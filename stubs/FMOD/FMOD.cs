// Stand-in for the FMOD Studio audio engine and its Unity integration (FMOD, FMOD.Studio, FMODUnity):
// no sound. Event instances keep what is done to them so the game's sound code runs and can be observed.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK = 0, ERR_INVALID_HANDLE = 30 }
    public struct ATTRIBUTES_3D { public Vector3 position; }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, STOPPED, STOPPING }

    public class ParameterInstance
    {
        float value;
        public RESULT setValue(float v) { value = v; return RESULT.OK; }
        public RESULT getValue(out float v) { v = value; return RESULT.OK; }
    }

    public class EventInstance
    {
        readonly Dictionary<string, ParameterInstance> parameters = new Dictionary<string, ParameterInstance>();
        float volume = 1f;
        bool paused;
        internal EventInstance(string path) { Path = path; }
        public string Path { get; }
        public PLAYBACK_STATE State { get; private set; } = PLAYBACK_STATE.STOPPED;
        public bool Released { get; private set; }
        public ATTRIBUTES_3D Attributes { get; private set; }

        public RESULT start() { State = PLAYBACK_STATE.PLAYING; return RESULT.OK; }
        /// <summary>
        /// The stop mode is ignored, and the state goes straight to STOPPED, while FMOD with
        /// ALLOWFADEOUT reports STOPPING as long as the event fades out.
        /// </summary>
        public RESULT stop(STOP_MODE mode) { State = PLAYBACK_STATE.STOPPED; return RESULT.OK; }
        public RESULT release() { Released = true; return RESULT.OK; }
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { Attributes = attributes; return RESULT.OK; }
        public RESULT setPaused(bool p) { paused = p; return RESULT.OK; }
        public RESULT getPaused(ref bool p) { p = paused; return RESULT.OK; }
        public RESULT setVolume(float v) { volume = v; return RESULT.OK; }
        public RESULT getVolume(out float v) { v = volume; return RESULT.OK; }
        public RESULT getPlaybackState(out PLAYBACK_STATE state) { state = State; return RESULT.OK; }
        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            if (!parameters.TryGetValue(name, out instance)) parameters[name] = instance = new ParameterInstance();
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD;
    using FMOD.Studio;

    public static class RuntimeManager
    {
        /// <summary>Every instance created and every one-shot played, for a host or test to look at.</summary>
        public static readonly List<EventInstance> Created = new List<EventInstance>();
        public static readonly List<string> OneShots = new List<string>();
        public static EventInstance CreateInstance(string path)
        {
            var e = new EventInstance(path);
            Created.Add(e);
            return e;
        }
        /// <summary>
        /// Only the path is recorded and the position is ignored, where FMOD plays the event once
        /// at that position.
        /// </summary>
        public static void PlayOneShot(string path, Vector3 position) => OneShots.Add(path);
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos) => new ATTRIBUTES_3D { position = pos };
        public static ATTRIBUTES_3D To3DAttributes(this Transform transform) => To3DAttributes(transform.position);
        public static ATTRIBUTES_3D To3DAttributes(this GameObject go) => To3DAttributes(go.transform.position);
    }
}
