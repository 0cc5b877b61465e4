// Stand-in for the Pixelplacement tween library and DigitalRuby's lightning effect. Nothing is
// animated: a tween sets its end value at once and calls its start and complete callbacks.
using System;
using UnityEngine;
using Pixelplacement.TweenSystem;

namespace Pixelplacement
{
    public class Tween
    {
        public enum LoopType { None, Loop, PingPong }

        public static AnimationCurve EaseIn { get; } = new AnimationCurve();
        public static AnimationCurve EaseOut { get; } = new AnimationCurve();
        public static AnimationCurve EaseInOut { get; } = new AnimationCurve();
        public static AnimationCurve EaseLinear { get; } = new AnimationCurve();

        public static TweenBase Position(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true) =>
            Finish(() => target.position = endValue, startCallback, completeCallback);

        public static TweenBase LocalScale(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true) =>
            Finish(() => target.localScale = endValue, startCallback, completeCallback);

        /// <summary>
        /// Duration, delay, easing, looping and timescale are ignored; the library animates over
        /// the duration after the delay and calls the complete callback only at the end.
        /// </summary>
        static TweenBase Finish(Action set, Action startCallback, Action completeCallback)
        {
            startCallback?.Invoke();
            set();
            completeCallback?.Invoke();
            return new TweenBase();
        }
    }
}

namespace Pixelplacement.TweenSystem
{
    public class TweenBase { }
}

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;
    }
}
