// Stand-in for the Unity engine: the animator. It plays one clip at a time from its controller,
// sends each clip event as its time passes, and when a clip that does not loop ends, takes the
// controller's first transition from it whose bool parameter has the value that it needs, or else
// goes back to the first clip.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationEvent[] events = Array.Empty<AnimationEvent>();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = Array.Empty<AnimationClip>();
        public AnimatorTransition[] transitions = Array.Empty<AnimatorTransition>();
    }

    /// <summary>From the end of one clip to another, while a bool parameter (false if never set) has a value.</summary>
    public class AnimatorTransition
    {
        public string from;
        public string to;
        public string parameter;
        public bool value;
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController _controller;
        [NonSerialized] private AnimationClip _clip;
        [NonSerialized] private float _time;
        [NonSerialized] private HashSet<AnimationEvent> _fired = new HashSet<AnimationEvent>();
        [NonSerialized] private Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        /// <summary>Setting a controller starts its first clip.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set
            {
                _controller = value;
                Rebind();
            }
        }

        private AnimationClip Current => _clip ?? _controller?.animationClips.FirstOrDefault();

        /// <summary>Switches to the named clip; the clip already playing carries on.</summary>
        public void Play(string stateName)
        {
            if (Current?.name != stateName)
                Play(stateName, 0, 0f);
        }

        /// <summary>Plays the named clip from normalizedTime of its length.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = _controller?.animationClips.FirstOrDefault(c => c.name == stateName);
            if (clip == null)
            {
                Debug.Log($"Animator: no state {stateName}");
                return;
            }
            _clip = clip;
            _time = normalizedTime * clip.length;
            _fired = new HashSet<AnimationEvent>();
        }

        /// <summary>Stops what plays and returns to the first clip.</summary>
        public void Rebind()
        {
            _clip = null;
            _time = 0;
            _fired = new HashSet<AnimationEvent>();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = Current?.name };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            Current == null ? Array.Empty<AnimatorClipInfo>() : new[] { new AnimatorClipInfo { clip = Current } };

        public void SetBool(string name, bool value) => _bools[name] = value;

        /// <summary>Moves the clip on by dt, sending the events whose time has passed.</summary>
        internal void Advance(float dt)
        {
            var clip = Current;
            if (clip == null || dt <= 0)
                return;
            _time += dt;
            var fired = _fired;
            foreach (var e in clip.events.OrderBy(e => e.time))
            {
                if (e.time > _time || !fired.Add(e))
                    continue;
                gameObject.SendMessage(e.functionName, e.intParameter);
                // An event that started another clip, or stopped this one, ends this clip's events.
                if (_fired != fired || gameObject.Gone)
                    return;
            }
            if (_time < clip.length)
                return;
            if (clip.isLooping)
            {
                _time -= clip.length;
                _fired = new HashSet<AnimationEvent>();
            }
            else if (_controller.transitions.FirstOrDefault(t => t.from == clip.name && _bools.GetValueOrDefault(t.parameter) == t.value) is { } next)
                Play(next.to, 0, 0f);
            else
                Rebind();
        }
    }
}
