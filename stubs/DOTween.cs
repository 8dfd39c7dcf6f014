// A small working replacement for the DOTween tween library (DG.Tweening), written from how the
// game calls it: tweens and sequences really move values over game time and really call back.
// The engine stand-in advances them once a frame by Time.deltaTime (DOTween.Update).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Runs tweens on game time. Each Tweener reads its start value on its first step, then writes
    /// an eased value through its setter. A Sequence drives its child tweens and callbacks by their
    /// offset on its own timeline. DOTween.Update moves each top-level tween forward by the frame's
    /// delta and then drops the killed ones. A tween inserted into a sequence leaves the top-level
    /// list, so only its sequence moves it.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        OutQuad,
        InCubic,
        OutCubic,
        InBack,
        OutBack,
        InBounce,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool killed;
        internal float elapsed;
        int appliedLoop;

        /// <summary>Delay and every loop; infinite loops count once.</summary>
        internal float FullDuration { get { return delay + duration * Math.Max(loops, 1); } }

        /// <summary>Places the tween at that time since it began (delay included), calling back on the way.</summary>
        internal void Goto(float fullPosition)
        {
            if (isComplete || fullPosition < delay) return;
            float t = fullPosition - delay;
            int loop = duration > 0f ? (int)(t / duration) : int.MaxValue;
            float local = duration > 0f ? t - loop * duration : 0f;
            bool completes = duration <= 0f || (loops >= 0 && loop >= loops);
            if (completes)
            {
                loop = Math.Max(loops, 1) - 1;
                local = duration;
            }
            while (appliedLoop < loop)
            {
                Apply(appliedLoop, duration);
                appliedLoop++;
                BeginLoop();
            }
            Apply(loop, local);
            if (completes)
            {
                isComplete = true;
                if (parent == null) killed = true;
                Call(onComplete);
            }
        }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed);
        }

        internal void Complete()
        {
            if (loops >= 0) Goto(FullDuration);
        }

        internal virtual void BeginLoop() { }

        /// <summary>Back to its start, to play again inside a looping sequence.</summary>
        internal virtual void Rewind()
        {
            isComplete = false;
            appliedLoop = 0;
        }

        internal abstract void Apply(int loop, float localPosition);

        internal static void Call(TweenCallback callback)
        {
            if (callback != null) callback();
        }
    }

    /// <summary>Moves one value from where it is when the tween starts to its end value.</summary>
    public sealed class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> setter;
        bool started;

        internal Tweener(object target, float duration, Action startup, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.setter = setter;
        }

        internal override void Apply(int loop, float localPosition)
        {
            if (!started)
            {
                started = true;
                startup();
            }
            float position = duration > 0f ? localPosition / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1f - position;
            setter(Easing.Evaluate(ease, position));
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsert;
        float previousLocal = -1f;

        internal Sequence Insert(float position, Tween tween)
        {
            DOTween.tweens.Remove(tween);
            tween.parent = this;
            if (tween.loops < 0) tween.loops = 1;
            items.Add(new Item { start = position, tween = tween });
            lastInsert = position;
            duration = Math.Max(duration, position + tween.FullDuration);
            return this;
        }

        internal Sequence Append(Tween tween) { return Insert(duration, tween); }
        internal Sequence Join(Tween tween) { return Insert(lastInsert, tween); }

        internal Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        internal Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { start = duration, callback = callback });
            lastInsert = duration;
            return this;
        }

        /// <summary>Every loop plays the timeline again from its start.</summary>
        internal override void BeginLoop()
        {
            previousLocal = -1f;
            foreach (Item item in items)
            {
                if (item.tween != null) item.tween.Rewind();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            BeginLoop();
        }

        /// <summary>
        /// The sequence's own ease and loop type are not used here, so each loop replays the
        /// timeline forward in linear time. DOTween eases a sequence's timeline and plays Yoyo
        /// loops backward.
        /// </summary>
        internal override void Apply(int loop, float localPosition)
        {
            float from = previousLocal;
            previousLocal = localPosition;
            foreach (Item item in items.ToList())
            {
                if (killed && !isComplete) return;
                if (item.tween == null)
                {
                    if (from < item.start && item.start <= localPosition) Call(item.callback);
                }
                else if (localPosition >= item.start)
                {
                    item.tween.Goto(localPosition - item.start);
                }
            }
        }
    }

    static class Easing
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    float s = t - 1f;
                    return s * s * ((Overshoot + 1f) * s + Overshoot) + 1f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public static class DOTween
    {
        /// <summary>The tweens not nested in a sequence, in the order they were made.</summary>
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            tweens.Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter(), e => setter(from + (endValue - from) * e)));
        }

        /// <summary>Kills the tweens whose id or target is that object; complete jumps them to their end first.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToList())
            {
                if (!Equals(tween.id, targetOrId) && !Equals(tween.target, targetOrId)) continue;
                tween.Kill(complete);
                count++;
            }
            return count;
        }

        /// <summary>Kills every tween without calling back.</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored here. In DOTween, true also destroys its engine
            // object and resets its settings.
            foreach (Tween tween in tweens) tween.killed = true;
            tweens.Clear();
        }

        internal static Tweener Add(Tweener tweener)
        {
            tweens.Add(tweener);
            return tweener;
        }

        /// <summary>Advances every playing tween; called once a frame by the engine.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.killed || !tween.isPlaying) continue;
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    /// <summary>Controls that do nothing on a null or killed tween.</summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.isPlaying = false;
            return t;
        }

        public static bool IsActive(this Tween t) { return t != null && !t.killed; }

        public static void TogglePause(this Tween t)
        {
            if (t != null && !t.killed) t.isPlaying = !t.isPlaying;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            t.killed = true;
            DOTween.tweens.Remove(t);
        }

    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) { return s.Append(t); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Join(t); }
        public static Sequence AppendInterval(this Sequence s, float interval) { return s.AppendInterval(interval); }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.AppendCallback(callback); }
    }

    /// <summary>Tweens on a target, which DOKill and DOTogglePause reach through it.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            // Snapping is ignored here. In DOTween, true rounds the tweened values to whole
            // numbers.
            Vector2 from = Vector2.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.anchoredPosition, e => target.anchoredPosition = from + (endValue - from) * e));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale, e => target.localScale = from + (endValue - from) * e));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale.y, e =>
            {
                Vector3 scale = target.localScale;
                scale.y = from + (endValue - from) * e;
                target.localScale = scale;
            }));
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            // Snapping is ignored here, unlike DOTween.
            float from = 0f;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localPosition.z, e =>
            {
                Vector3 position = target.localPosition;
                position.z = from + (endValue - from) * e;
                target.localPosition = position;
            }));
        }

        /// <summary>Fast turns each axis the short way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // DOTween's DORotate turns the world rotation, but here it turns the local one. The
            // two agree only where parents carry no rotation.
            return DOLocalRotate(target, endValue, duration, mode);
        }

        /// <summary>The axis-add modes add endValue to the rotation the tween starts from.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            Vector3 change = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                from = target.localEulerAngles;
                change = mode == RotateMode.Fast
                    ? new Vector3(ShortestTurn(from.x, endValue.x), ShortestTurn(from.y, endValue.y), ShortestTurn(from.z, endValue.z))
                    : endValue;
            }, e => target.localEulerAngles = from + change * e));
        }

        static float ShortestTurn(float from, float to)
        {
            float turn = (to - from) % 360f;
            if (turn > 180f) turn -= 360f;
            if (turn < -180f) turn += 360f;
            return turn;
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener(target, duration, () => from = target.GetFloat(property), e => target.SetFloat(property, from + (endValue - from) * e)));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color, e => target.color = new Color(
                from.r + (endValue.r - from.r) * e, from.g + (endValue.g - from.g) * e,
                from.b + (endValue.b - from.b) * e, from.a + (endValue.a - from.a) * e)));
        }

        /// <summary>Shakes the camera around where it was, less and less, and puts it back at the end.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
        {
            // Vibrato and randomness are ignored here, and each frame takes a fresh random offset
            // in x and y. DOTween uses vibrato for how many shakes there are and randomness for
            // how much their direction varies.
            Transform transform = target.transform;
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = transform.localPosition, e =>
            {
                float amplitude = strength * (1f - e);
                transform.localPosition = from + new Vector3(UnityEngine.Random.Range(-amplitude, amplitude), UnityEngine.Random.Range(-amplitude, amplitude), 0f);
            }).SetEase(Ease.OutQuad));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOTogglePause(this Component target)
        {
            int count = 0;
            foreach (Tween tween in DOTween.tweens.ToList())
            {
                if (tween.target != target) continue;
                tween.TogglePause();
                count++;
            }
            return count;
        }
    }
}
