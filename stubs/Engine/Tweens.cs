// Stand-ins for three outside assets: LeanTween (scale tweens over game time),
// BezierSolution.BezierWalkerWithTime (walks its transform along a curve through three points in
// its travel time) and DanielLochner's SimpleScrollSnap (panels, moved to on the next frame).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeOutBack, easeInBack, easeOutElastic, punch }

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, elapsed;
    internal Action onComplete;
    /// <summary>
    /// The ease is ignored, so every tween here runs linearly. LeanTween applies the chosen easing
    /// curve.
    /// </summary>
    public LTDescr setEase(LeanTweenType ease) => this;
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween() { EngineHost.AfterUpdate += Step; }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var d = new LTDescr { target = gameObject, from = gameObject.transform.localScale, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    static void Step()
    {
        foreach (var d in tweens.ToList())
        {
            if (d.target == null) { tweens.Remove(d); continue; }
            d.elapsed += Time.deltaTime;
            float t = d.time <= 0 ? 1 : Mathf.Clamp01(d.elapsed / d.time);
            d.target.transform.localScale = Vector3.Lerp(d.from, d.to, t);
            if (t >= 1)
            {
                tweens.Remove(d);
                d.onComplete?.Invoke();
            }
        }
    }
}

namespace BezierSolution
{
    public class BezierWalkerWithTime : MonoBehaviour
    {
        public Transform[] points;
        public float travelTime = 0.5f;
        public bool moving { get; private set; }
        float elapsed;

        public void start()
        {
            elapsed = 0;
            moving = true;
            transform.position = points[0].position;
        }

        void Update()
        {
            if (!moving) return;
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / travelTime), u = 1 - t;
            transform.position = points[0].position * (u * u) + points[1].position * (2 * u * t) + points[2].position * (t * t);
            if (t >= 1) moving = false;
        }
    }
}

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : MonoBehaviour
    {
        public GameObject[] panels;
        int target;
        public int CurrentPanel { get; private set; }
        public void GoToNextPanel() => target = Math.Min(target + 1, panels.Length - 1);
        public void GoToPreviousPanel() => target = Math.Max(target - 1, 0);
        void Update() => CurrentPanel = target;
    }
}
