// Stand-in for the Spine runtime (Spine): animation tracks whose animations last a placeholder 1 s and raise Complete.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public float Duration { get; } = 1f;
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop;
        public float TimeScale = 1f;
        public float TrackTime;
        public event AnimationState.TrackEntryDelegate Complete;
        internal int cycles;
        internal void RaiseComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public float TimeScale = 1f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), TrackIndex = trackIndex, Loop = loop };
        }

        public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        // Advances every track; Complete is raised each time a track's animation reaches its end (once if not looping).
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                e.TrackTime += delta * TimeScale * e.TimeScale;
                float len = e.Animation.Duration;
                while (GetCurrent(i) == e && e.TrackTime >= len * (e.cycles + 1) && (e.Loop || e.cycles == 0))
                {
                    e.cycles++;
                    e.RaiseComplete();
                }
            }
        }
    }

    public class Skeleton
    {
        // "setup" after SetToSetupPose, else the name of the animation last applied on track 0.
        public string Pose { get; internal set; } = "setup";
        public void SetToSetupPose() => Pose = "setup";
    }
}
