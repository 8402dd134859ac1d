// Stand-in for the Vuforia tracker and the device camera. Nothing is recognised: the start program
// reports each target's status (OnTrackerUpdate) and pose, and feeds the camera picture.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class Trackable
    {
        public string Name;
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        public string mTrackableName;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        Trackable trackable;

        public string TrackableName { get { return mTrackableName; } }

        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public Trackable Trackable { get { return trackable = trackable ?? new Trackable { Name = mTrackableName }; } }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        /// <summary>The tracker's report: every registered handler hears the previous and new status.</summary>
        public void OnTrackerUpdate(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler handler in handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, newStatus);
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public Vector2 size;

        public Vector2 GetSize() { return size; }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return Object.FindObjectsOfType<TrackableBehaviour>(); }

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
        {
            foreach (TrackableBehaviour behaviour in GetTrackableBehaviours().Where(b => b.Trackable == trackable))
            {
                Object.DestroyImmediate(destroyGameObject ? (Object)behaviour.gameObject : behaviour);
            }
        }

        /// <summary>Targets here are reported by name, so there is nothing to bind again.</summary>
        public void ReassociateTrackables() { }
    }

    public class TrackerManager
    {
        static readonly StateManager stateManager = new StateManager();

        public static TrackerManager Instance { get; } = new TrackerManager();

        public StateManager GetStateManager() { return stateManager; }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        CameraDirection direction = CameraDirection.CAMERA_BACK;
        bool running = true;

        public static CameraDevice Instance { get; } = new CameraDevice();

        public bool Init(CameraDirection cameraDirection)
        {
            if (running)
            {
                return false;
            }
            direction = cameraDirection == CameraDirection.CAMERA_DEFAULT ? CameraDirection.CAMERA_BACK : cameraDirection;
            return true;
        }

        /// <summary>
        /// Unlike Vuforia, where Deinit releases the camera, this changes no state and only reports
        /// whether Stop has been called.
        /// </summary>
        public bool Deinit() { return !running; }

        public bool Start() { return running = true; }

        public bool Stop() { return !(running = false); }

        public CameraDirection GetCameraDirection() { return direction; }
    }
}
