// Stand-in for the Lean Touch input plugin (Lean.Touch): turns the engine's one pointer into a finger and its events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        // A release at most this long after the press that moved at least this far is a swipe.
        private const float SwipeTime = 0.5f;
        private const float SwipeDistance = 50f;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerSwipe;

        private LeanFinger finger;

        void Update()
        {
            bool down = Input.GetMouseButton(0);
            if (finger == null && !down)
            {
                return;
            }
            Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            if (finger == null)
            {
                finger = new LeanFinger(position);
                Fingers.Add(finger);
            }
            finger.LastScreenPosition = finger.ScreenPosition;
            finger.ScreenPosition = position;
            if (down)
            {
                if (OnFingerSet != null)
                {
                    OnFingerSet(finger);
                }
                return;
            }
            if (OnFingerUp != null)
            {
                OnFingerUp(finger);
            }
            if (finger.SnapshotDuration <= SwipeTime && finger.SwipeScreenDelta.magnitude >= SwipeDistance && OnFingerSwipe != null)
            {
                OnFingerSwipe(finger);
            }
            Fingers.Remove(finger);
            finger = null;
        }

        // Fingers is shared: a touch component starts with none, so a finger left by an ended scene or world is dropped.
        void OnEnable()
        {
            Fingers.Clear();
            finger = null;
        }
    }
}
