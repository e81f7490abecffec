// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): the list of running tweens and the vector tween options.
using System.Collections.Generic;

namespace DG.Tweening.Core
{
    public static class TweenManager
    {
        internal static readonly List<Tween> active = new List<Tween>();
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        public bool relative;      // end value is added to the start value
        public bool shortestAngle; // rotation takes the shortest way to the end angles
    }
}
