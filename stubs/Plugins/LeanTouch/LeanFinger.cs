// Stand-in for the Lean Touch input plugin (Lean.Touch): LeanFinger, one finger's screen positions and time down.
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
        private float startTime;

        public LeanFinger(Vector2 position)
        {
            StartScreenPosition = LastScreenPosition = ScreenPosition = position;
            startTime = Time.unscaledTime;
        }

        // Seconds the finger has been down, in unscaled time.
        public float SnapshotDuration
        {
            get { return Time.unscaledTime - startTime; }
        }

        public Vector2 SwipeScreenDelta
        {
            get { return ScreenPosition - StartScreenPosition; }
        }

        public Vector3 GetStartWorldPosition(float distance, Camera camera = null)
        {
            return ToWorld(StartScreenPosition, distance, camera);
        }

        public Vector3 GetWorldPosition(float distance, Camera camera = null)
        {
            return ToWorld(ScreenPosition, distance, camera);
        }

        // The position of the frame before.
        public Vector3 GetLastWorldPosition(float distance, Camera camera = null)
        {
            return ToWorld(LastScreenPosition, distance, camera);
        }

        private static Vector3 ToWorld(Vector2 screen, float distance, Camera camera)
        {
            return (camera ?? Camera.main).ScreenToWorldPoint(new Vector3(screen.x, screen.y, distance));
        }
    }
}
