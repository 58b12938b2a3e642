// Small working replacement for DOTween (DG.Tweening): path tweens that move their target along its
// waypoints in straight segments at an even pace. The host advances every live tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType { Linear }

    public enum PathMode { Full3D }

    public enum Ease { Linear }

    public enum AxisConstraint { None }

    public class Tween
    {
        static readonly List<Tween> live = new List<Tween>();
        public float timeScale = 1;

        protected Tween() { live.Add(this); }

        protected void Kill() { live.Remove(this); }

        /// <summary>Advances every live tween by deltaTime times its own timeScale.</summary>
        public static void UpdateAll(float deltaTime)
        {
            foreach (Tween tween in live.ToArray()) tween.Advance(deltaTime * tween.timeScale);
        }

        internal virtual void Advance(float delta) { }
    }

    public class Tweener : Tween
    {
        readonly Transform target;
        readonly Vector3[] waypoints;
        readonly float duration;
        float elapsed;
        int loops = 1;
        bool autoKill = true, lookAt, closePath;

        internal Tweener(Transform target, Vector3[] waypoints, float duration)
        {
            this.target = target;
            this.waypoints = waypoints;
            this.duration = duration;
        }

        public Tweener SetAutoKill(bool autoKillOnCompletion) { autoKill = autoKillOnCompletion; return this; }
        /// <summary>-1 loops for ever.</summary>
        public Tweener SetLoops(int loops) { this.loops = loops; return this; }
        /// <summary>Only the even pace (Ease.Linear) is made.</summary>
        public Tweener SetEase(Ease ease) { return this; }
        /// <summary>The target faces the way it moves.</summary>
        public Tweener SetLookAt(float lookAhead) { lookAt = true; return this; }
        public Tweener SetOptions(bool closePath, AxisConstraint lockPosition, AxisConstraint lockRotation) { this.closePath = closePath; return this; }
        public Tweener ForceInit() { Advance(0); return this; }

        internal override void Advance(float delta)
        {
            elapsed += delta;
            float share = (elapsed % duration) / duration;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                elapsed = duration * loops;
                share = 1;
                if (autoKill) Kill();
            }
            List<Vector3> points = new List<Vector3>(waypoints);
            if (closePath) points.Add(waypoints[0]);
            float total = 0;
            for (int i = 1; i < points.Count; i++) total += (points[i] - points[i - 1]).magnitude;
            float left = share * total;
            for (int i = 1; i < points.Count; i++)
            {
                Vector3 segment = points[i] - points[i - 1];
                float length = segment.magnitude;
                if (left > length && i < points.Count - 1)
                {
                    left -= length;
                    continue;
                }
                target.position = points[i - 1] + segment * (length > 0 ? left / length : 0);
                // Unlike DOTween, where SetLookAt turns the target toward a point lookAhead
                // further along the path, this stub ignores lookAhead. It only sets a Y rotation
                // that faces the current segment.
                if (lookAt) target.localRotation = Quaternion.Euler(0, (float)(Math.Atan2(segment.x, segment.z) * 180 / Math.PI), 0);
                break;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new Tweener(target, path, duration);
        }
    }

    /// <summary>A path drawn in the scene: its waypoints and the tween that moves its own transform along them.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public PathType pathType;
        public float duration = 1;
        public int loops = 1;
        public bool isClosedPath;
        Tween tween;

        public Tween GetTween()
        {
            if (tween == null)
                tween = transform.DOPath(wps.ToArray(), duration, pathType).SetLoops(loops).SetOptions(isClosedPath, AxisConstraint.None, AxisConstraint.None);
            return tween;
        }
    }
}
