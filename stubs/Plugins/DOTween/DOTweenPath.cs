// Stand-in for DOTween's path component (DOTweenPath): moves its object from where it stands through
// the waypoints at an even speed, firing onStepComplete at each loop end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1;
        public bool isLocal;
        public int loops = 1;
        public LoopType loopType;
        public Ease easeType = Ease.Linear;
        public List<EventDelegate> onStepComplete = new List<EventDelegate>();
        [NonSerialized] Tweener tween;

        /// <summary>
        /// A finished tween is rewound and played again here, whereas a DOTween play call does
        /// nothing on a tween that has completed forward.
        /// </summary>
        public void DOPlay()
        {
            var t = Path();
            if (t.done) t.Rewind();
            t.playing = true;
            DOTween.Add(t);
        }

        public void DOPause() { if (tween != null) tween.playing = false; }

        public void DORewind() { Path().Rewind(); }

        Tweener Path()
        {
            if (tween != null) return tween;
            var tr = transform;
            var points = new List<Vector3> { isLocal ? tr.localPosition : tr.position };
            points.AddRange(wps);
            var lengths = new float[points.Count];
            for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            float total = lengths[lengths.Length - 1];
            tween = Tweener.Make(tr, duration, null, e =>
            {
                float d = e * total;
                int i = 1;
                while (i < points.Count - 1 && lengths[i] < d) i++;
                var p = points[Math.Min(i, points.Count - 1)];
                if (i < points.Count && lengths[i] > lengths[i - 1])
                    p = points[i - 1] + (points[i] - points[i - 1]) * ((d - lengths[i - 1]) / (lengths[i] - lengths[i - 1]));
                if (isLocal) tr.localPosition = p; else tr.position = p;
            });
            // Nothing plays until DOPlay and the tween is never killed at its end, whereas
            // DOTween's path component by default plays on start and kills itself when done.
            tween.autoKill = false;
            tween.playing = false;
            tween.loops = loops;
            tween.loopType = loopType;
            tween.ease = easeType;
            tween.onStepComplete = () => EventDelegate.Execute(onStepComplete);
            return tween;
        }
    }
}
