// Stand-in for DOTween: the static entry (new sequences, defaults, control by id or target) and the list of running tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        public static Sequence Sequence() => Register(new Sequence());

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in Matching(targetOrId)) { t.DoKill(complete); count++; }
            return count;
        }

        public static int Pause(object targetOrId)
        {
            int count = 0;
            foreach (var t in Matching(targetOrId)) if (t.isPlaying) { t.DoPause(); count++; }
            return count;
        }

        public static int Play(object targetOrId)
        {
            int count = 0;
            foreach (var t in Matching(targetOrId)) if (!t.isPlaying) { t.DoPlay(); count += t.isPlaying ? 1 : 0; }
            return count;
        }

        // The tweens no sequence holds whose id or target is the one given.
        static List<Tween> Matching(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId == null) return found;
            foreach (var t in tweens)
                if (t.active && t.sequenceParent == null && (ReferenceEquals(targetOrId, t.target) || (t.id != null && t.id.Equals(targetOrId))))
                    found.Add(t);
            return found;
        }

        // A new tween plays from the next frame on, moved by a hidden object made on first use.
        internal static T Register<T>(T tween) where T : Tween
        {
            if (component == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Unlike DOTween, there is no global DOTween.timeScale, so each frame passes Unity's
        /// Time.deltaTime on as it is.
        /// </summary>
        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                try { t.Update(deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        internal static void Clear(DOTweenComponent destroyed)
        {
            if (component != destroyed) return;
            component = null;
            tweens.Clear();
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);

        void OnDestroy() => DOTween.Clear(this);
    }
}
