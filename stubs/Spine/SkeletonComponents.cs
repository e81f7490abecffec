// Stand-in for Spine's Unity components (Spine.Unity): SkeletonAnimation and SkeletonGraphic advance their AnimationState each frame.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Advances the state each frame, but Pose only takes track 0's animation name and is left
    /// unchanged at timeScale 0, while Spine still applies the state there.
    /// </summary>
    public abstract class SkeletonComponent : MonoBehaviour
    {
        public float timeScale = 1f;
        AnimationState state;
        Skeleton skeleton;
        public AnimationState AnimationState => state ??= new AnimationState();
        public Skeleton Skeleton => skeleton ??= new Skeleton();

        void Update()
        {
            if (state == null) return;
            state.Update(Time.deltaTime * timeScale);
            var current = state.GetCurrent(0);
            if (current != null && timeScale != 0) Skeleton.Pose = current.Animation.Name;
        }
    }

    public class SkeletonAnimation : SkeletonComponent { }
    public class SkeletonGraphic : SkeletonComponent { }
}
