// Stand-in for Unity's UnityEngine.Animation, AnimationState and AnimationClip: clips play on the game clock for their length, nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Settable here: without curves a clip only has the length the host gives it.
        public float length = 1f;
    }

    [Serializable]
    public class AnimationState
    {
        internal AnimationClip clipRef;
        internal string stateName;
        internal bool playing;
        float elapsed;
        float lastUpdate;
        float speedValue = 1f;

        public int layer;
        public float weight = 1f;

        public float length { get { return clipRef.length; } }

        // Advances the state's own time to the game clock at the speed it had meanwhile.
        void Catch()
        {
            elapsed += (Time.time - lastUpdate) * speedValue;
            lastUpdate = Time.time;
        }

        public float speed
        {
            get { return speedValue; }
            set
            {
                Catch();
                speedValue = value;
            }
        }

        public float time
        {
            get
            {
                Catch();
                return elapsed;
            }
            set
            {
                lastUpdate = Time.time;
                elapsed = value;
            }
        }

        public bool enabled
        {
            // Stays true after the clip has run out, whereas Unity disables a state that plays
            // once when it ends; isPlaying goes by Running instead.
            get { return playing; }
            set { playing = value; }
        }

        internal bool Running
        {
            get { return playing && Math.Abs(time) < length; }
        }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null)
            {
                s = new AnimationState();
                s.stateName = newName;
                states.Add(s);
            }
            s.clipRef = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.clipRef;
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in states)
                {
                    if (s.stateName == name)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states)
                {
                    if (s.Running)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Stops the other states of the same layer, as Unity's default PlayMode.StopSameLayer.
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                return false;
            }
            foreach (AnimationState other in states)
            {
                if (other.layer == s.layer)
                {
                    other.playing = false;
                }
            }
            Start(s);
            return true;
        }

        public void Blend(string animation)
        {
            Blend(animation, 1f);
        }

        public void Blend(string animation, float targetWeight)
        {
            // The weight only blends poses, and nothing is drawn.
            AnimationState s = this[animation];
            if (s != null && !s.Running)
            {
                Start(s);
            }
        }

        static void Start(AnimationState s)
        {
            s.playing = true;
            s.time = 0f;
        }

        public void Stop()
        {
            // Unlike Unity, which also rewinds a stopped state to its start, time is left where it
            // was; only Play and Blend set it back to 0.
            foreach (AnimationState s in states)
            {
                s.playing = false;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                // Time is not rewound here either.
                s.playing = false;
            }
        }
    }
}
