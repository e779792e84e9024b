// Plain stand-in for GAF's movie clip (GAF.Core.GAFMovieClip, the GAFInternal types it uses and the
// GAF.Assets.GAFAnimationAsset it is set up from), for running the game's scripts headless. Written from the
// callers in src/, not recalled from the real library. Nothing is drawn: a clip only moves its playhead frame
// by frame on simulated time, fires triggers, loops or stops.
//
// Frames are numbered along the clip's whole timeline, and each sequence is a slice of it, every slice
// FramesPerSequence long. A trigger belongs to a timeline frame, so it fires only inside the sequence that holds
// that frame. The slices start with "normal", "big", "bigBeat", "hurt" (the hero's sequences; HeroController's
// default hit frames 39,45 fall in "big" = 31..60 and 89 in "bigBeat" = 61..90); any other name gets the next
// free slice when first used. Before any setSequence the clip is on "Default", frames 1..FramesPerSequence.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Data
{
    public class GAFSequenceData
    {
        public GAFSequenceData(string name, uint startFrame, uint endFrame)
        {
            this.name = name;
            this.startFrame = startFrame;
            this.endFrame = endFrame;
        }

        public string name { get; private set; }
        internal uint startFrame { get; private set; }
        public uint endFrame { get; private set; }
    }
}

namespace GAF.Assets
{
    /// <summary>A clip's animation data; blank here, with the name of the bundle asset it came from.</summary>
    public class GAFAnimationAsset : UnityEngine.Object
    {
    }
}

namespace GAFInternal.Core
{
    public enum GAFWrapMode { Once, Loop }

    public interface IGAFMovieClip
    {
    }

    [Serializable]
    public class GAFAnimationPlayerSettings
    {
        public GAFWrapMode wrapMode = GAFWrapMode.Once;
        public bool playAutomatically = true;
        public int spriteLayerValue;
    }

    public class GAFBaseClip : MonoBehaviour
    {
        public GAFAnimationPlayerSettings settings = new GAFAnimationPlayerSettings();
        [SerializeField] GAF.Assets.GAFAnimationAsset animationAsset;

        /// <summary>The animation asset the clip was set up from (blank here: it carries only its name).</summary>
        public GAF.Assets.GAFAnimationAsset asset
        {
            get { return animationAsset; }
        }

        /// <summary>Sets the clip up from an animation asset; reload then rebuilds it.</summary>
        public void initialize(GAF.Assets.GAFAnimationAsset asset)
        {
            animationAsset = asset;
        }

        protected readonly List<KeyValuePair<uint, Action<GAFBaseClip>>> triggers = new List<KeyValuePair<uint, Action<GAFBaseClip>>>();

        /// <summary>Calls the callback each time the playhead reaches the frame; returns the trigger's id.</summary>
        public int addTrigger(Action<GAFBaseClip> callback, uint frameNumber)
        {
            triggers.Add(new KeyValuePair<uint, Action<GAFBaseClip>>(frameNumber, callback));
            return triggers.Count - 1;
        }

        /// <summary>Rebuilds the clip's drawing; nothing is drawn here, so the playhead is left as it is.</summary>
        public virtual void reload()
        {
        }
    }
}

namespace GAF.Core
{
    using GAFInternal.Core;
    using GAFInternal.Data;

    public class GAFMovieClip : GAFBaseClip, IGAFMovieClip
    {
        public const int FramesPerSequence = 30;
        public const float FramesPerSecond = 30f;

        readonly List<string> sequenceNames = new List<string> { "normal", "big", "bigBeat", "hurt" };
        GAFSequenceData sequence = new GAFSequenceData("Default", 1, FramesPerSequence);
        uint frame = 1;
        bool playing;
        float pendingFrames;

        /// <summary>Raised when a sequence played with wrap mode Once reaches its end frame.</summary>
        public event Action<IGAFMovieClip> on_stop_play;

        public GAFSequenceData currentSequence
        {
            get { return sequence; }
        }

        void Start()
        {
            if (settings.playAutomatically)
                playing = true;
        }

        void Update()
        {
            if (!playing)
                return;
            pendingFrames += Time.deltaTime * FramesPerSecond;
            while (playing && pendingFrames >= 0.999f)
            {
                pendingFrames -= 1f;
                NextFrame();
            }
        }

        void NextFrame()
        {
            if (frame < sequence.endFrame)
                frame++;
            else if (settings.wrapMode == GAFWrapMode.Loop)
                frame = sequence.startFrame;
            else
            {
                playing = false;
                return;
            }
            uint reached = frame;
            foreach (KeyValuePair<uint, Action<GAFBaseClip>> trigger in triggers.ToArray())
            {
                if (trigger.Key == reached)
                    trigger.Value(this);
            }
            if (playing && frame == sequence.endFrame && settings.wrapMode == GAFWrapMode.Once)
            {
                playing = false;
                if (on_stop_play != null)
                    on_stop_play(this);
            }
        }

        public void gotoAndPlay(uint frameNumber)
        {
            frame = frameNumber;
            pendingFrames = 0f;
            playing = true;
        }

        public void removeAllTriggers()
        {
            triggers.Clear();
        }

        public void setAnimationWrapMode(GAFWrapMode mode)
        {
            settings.wrapMode = mode;
        }

        public void setSequence(string sequenceName)
        {
            setSequence(sequenceName, false);
        }

        /// <summary>Moves to the sequence's first frame; it plays when asked to, or when the clip plays automatically.</summary>
        public void setSequence(string sequenceName, bool playImmediately)
        {
            int slot = sequenceNames.IndexOf(sequenceName);
            if (slot < 0)
            {
                sequenceNames.Add(sequenceName);
                slot = sequenceNames.Count - 1;
            }
            sequence = new GAFSequenceData(sequenceName, (uint)(slot * FramesPerSequence + 1), (uint)((slot + 1) * FramesPerSequence));
            frame = sequence.startFrame;
            pendingFrames = 0f;
            playing = playImmediately || settings.playAutomatically;
        }
    }
}
