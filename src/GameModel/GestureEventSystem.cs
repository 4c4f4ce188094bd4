/*
 * Turns Lean Touch finger callbacks into tap, drag and pinch events for game code, through a
 * MonoBehaviour that registers itself as the instance in Awake. OnEnable subscribes to the static
 * LeanTouch events and OnDisable unsubscribes from them. Each finger callback raycasts against
 * mask to find the touched object and fills one of three reused event data objects. That object is
 * passed to the matching Action property only when a handler is assigned. OnGesture copies twist
 * and screen delta into public fields, and Update polls the pinch scale every frame to raise
 * OnPinch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameModel
{
    /// <summary>
    /// 触摸手势集合
    /// </summary>
    public class GestureEventSystem : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever instance ran Awake last; a later instance replaces an earlier one.
        /// </summary>
        static GestureEventSystem _instance;
        /// <summary>
        /// 触摸手势集合单例
        /// </summary>
        /// <value>The instance.</value>
        public static GestureEventSystem Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// 单指点击事件
        /// </summary>
        /// <value>The on click.</value>
        public Action<TapGestureEventData> OnTap { get; set; }

        /// <summary>
        /// 单指开始拖动事件
        /// </summary>
        /// <value>The on drag begin.</value>
        public Action<DragGestureEventData> OnDragBegin { get; set; }

        /// <summary>
        /// 单指拖动中事件
        /// </summary>
        /// <value>The on drag.</value>
        public Action<DragGestureEventData> OnDragMove { get; set; }

        /// <summary>
        /// 单指拖动结束事件
        /// </summary>
        /// <value>The on drag end.</value>
        public Action<DragGestureEventData> OnDragEnd { get; set; }

        /// <summary>
        /// 双指缩放事件
        /// </summary>
        /// <value>The on pinch.</value>
        public Action<PinchGestureEventData> OnPinch { get; set; }

        /// <summary>
        /// 点击事件数据
        /// </summary>
        private TapGestureEventData tapGestureEventData = new TapGestureEventData();

        /// <summary>
        /// 拖拽事件数据
        /// </summary>
        private DragGestureEventData dragGestureEventData = new DragGestureEventData();

        /// <summary>
        /// 双指事件数据
        /// </summary>
        private PinchGestureEventData pinchGestureEventData = new PinchGestureEventData();

        /// <summary>
        /// Handlers are attached to static LeanTouch events, so each subscription must be matched
        /// by the removal in OnDisable, or a disabled component would keep receiving callbacks.
        /// </summary>
        protected virtual void OnEnable()
        {
            Lean.Touch.LeanTouch.OnFingerDown += OnFingerDown;
            Lean.Touch.LeanTouch.OnFingerSet += OnFingerSet;
            Lean.Touch.LeanTouch.OnFingerUp += OnFingerUp;
            Lean.Touch.LeanTouch.OnFingerTap += OnFingerTap;
            Lean.Touch.LeanTouch.OnFingerSwipe += OnFingerSwipe;
            Lean.Touch.LeanTouch.OnGesture += OnGesture;
        }

        protected virtual void OnDisable()
        {
            Lean.Touch.LeanTouch.OnFingerDown -= OnFingerDown;
            Lean.Touch.LeanTouch.OnFingerSet -= OnFingerSet;
            Lean.Touch.LeanTouch.OnFingerUp -= OnFingerUp;
            Lean.Touch.LeanTouch.OnFingerTap -= OnFingerTap;
            Lean.Touch.LeanTouch.OnFingerSwipe -= OnFingerSwipe;
            Lean.Touch.LeanTouch.OnGesture -= OnGesture;
        }

        /// <summary>
        /// Casts the finger's screen ray against mask with unlimited distance and returns the hit
        /// object, or null on a miss. When ged is not null, the result is also written into
        /// Selection and Hit.
        /// </summary>
        GameObject GetHitObject(Lean.Touch.LeanFinger finger,GestureEventData ged)
        {
            Ray ray = finger.GetRay(null);

            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
            {
                GameObject go = hit.transform.gameObject;
                if(ged!=null)
                {
                    ged.Selection = go;
                    ged.Hit = hit;
                }
 
                return go;
            }
            // On a miss, Selection is cleared and Hit becomes the default struct, so data from an
            // earlier hit does not linger in the shared event object.
            if (ged != null)
            {
                ged.Selection = null;
                ged.Hit = hit;
            }

            return null;
        }


        /// <summary>
        /// Fills the shared drag data with the current hit, the finger's screen delta and the
        /// number of fingers LeanTouch returns. Callers then add position fields before passing it
        /// on. Each call overwrites the values from the previous event.
        /// </summary>
        private DragGestureEventData GetDragEventData(Lean.Touch.LeanFinger finger)
        {
            GetHitObject(finger, dragGestureEventData);
            dragGestureEventData.DeltaMove = finger.ScreenDelta;
            dragGestureEventData.FingerCount = Lean.Touch.LeanTouch.GetFingers(true, 0, null).Count;
            return dragGestureEventData;
        }

        /// <summary>
        /// StartObject is updated only on a hit, so a press on empty space keeps the object from
        /// the previous press in all three event data objects.
        /// </summary>
        void OnFingerDown(Lean.Touch.LeanFinger finger)
        {
            GameObject go = GetHitObject(finger, null);
            if(go!=null)
            {
                tapGestureEventData.StartObject = go;
                dragGestureEventData.StartObject = go;
                pinchGestureEventData.StartObject = go;
            }

            if (OnDragBegin != null)
            {
                GetDragEventData(finger);
                dragGestureEventData.StartPosition = finger.StartScreenPosition;
                if (OnDragBegin != null)
                {
                    OnDragBegin(dragGestureEventData);
                }
            }
        }

        /// <summary>
        /// Sets both the previous and the current screen position alongside the delta, so handlers
        /// can use either the raw positions or the movement.
        /// </summary>
        void OnFingerSet(Lean.Touch.LeanFinger finger)
        {
            if (OnDragMove != null)
            {
                GetDragEventData(finger);
                dragGestureEventData.LastPosition = finger.LastScreenPosition;
                dragGestureEventData.Position = finger.ScreenPosition;
                OnDragMove(dragGestureEventData);

            }
        }

        /// <summary>
        /// Only hit, delta and finger count are refreshed here. StartPosition, LastPosition and
        /// Position keep the values from the last press or move.
        /// </summary>
        void OnFingerUp(Lean.Touch.LeanFinger finger)
        {
            if (OnDragEnd != null)
            {
                GetDragEventData(finger);
                OnDragEnd(dragGestureEventData);
            }
        }

        void OnFingerTap(Lean.Touch.LeanFinger finger)
        {
            if (OnTap != null)
            {
                GetHitObject(finger, tapGestureEventData);
                // FingerCount here holds the finger's tap count, not a number of fingers, so a
                // double tap gives 2.
                tapGestureEventData.FingerCount = finger.TapCount;
                OnTap(tapGestureEventData);
            }
        }

        void OnFingerSwipe(Lean.Touch.LeanFinger finger)
        {

        }
        /// <summary>
        /// 当前触摸手指数
        /// </summary>
        public int fingersCount;

        /// <summary>
        /// 双指缩放比例
        /// </summary>
        public float pinchScale;

        /// <summary>
        /// 双指缩放比例
        /// </summary>
        public float pinchRatio;

        /// <summary>
        /// 双指角度
        /// </summary>
        public float twistDegrees;

        /// <summary>
        /// 双指弧度
        /// </summary>
        public float twistRadians;

        /// <summary>
        /// Updates only the public fields that other code reads and raises no event. pinchScale and
        /// pinchRatio are computed in Update instead.
        /// </summary>
        void OnGesture(List<Lean.Touch.LeanFinger> fingers)
        {
            fingersCount = fingers.Count;
            twistDegrees = Lean.Touch.LeanGesture.GetTwistDegrees(fingers);
            twistRadians = Lean.Touch.LeanGesture.GetTwistRadians(fingers);
            screenDelta = Lean.Touch.LeanGesture.GetScreenDelta(fingers);
        }

        /// <summary>
        /// A value of -1 sets every bit, so raycasts hit all layers unless the mask is changed.
        /// </summary>
        public LayerMask mask = -1;
        /// <summary>
        /// 鼠标滚轮相关系数
        /// </summary>
        public float wheelSensitivity = -0.4f;

        /// <summary>
        /// 双手屏幕delta
        /// </summary>
        public Vector2 screenDelta = Vector2.zero;

        /// <summary>
        /// Pinch values are computed only while OnPinch has a handler, so pinchScale and pinchRatio
        /// stay stale when nothing listens.
        /// </summary>
        void Update()
        {
            if (OnPinch != null)
            {
                List<Lean.Touch.LeanFinger> fingers = Lean.Touch.LeanTouch.GetFingers(true, 0, null);
                pinchScale = Lean.Touch.LeanGesture.GetPinchScale(fingers, wheelSensitivity);
                pinchRatio = Lean.Touch.LeanGesture.GetPinchRatio(fingers, wheelSensitivity);

                // A scale of exactly 1 means no pinch this frame, so the event is skipped. Any
                // other value, above or below 1, is passed through unchanged as Value.
                if (pinchScale != 1)
                {
                    pinchGestureEventData.Value = pinchScale;
                    OnPinch(pinchGestureEventData);
                }
            }
        }


    }

    /// <summary>
    /// 触摸手势父类
    /// </summary>
    public abstract class GestureEventData
    {
        /// <summary>
        /// The protected constructor limits creation to the subclasses below. GestureEventSystem
        /// creates one of each and reuses it for every event, so a handler that keeps a reference
        /// sees its values change on later events.
        /// </summary>
        protected GestureEventData() { }
        /// <summary>
        /// 当前触点
        /// </summary>
        /// <value>The selection.</value>
        public GameObject Selection { get; set; }

        /// <summary>
        /// 起始触点
        /// </summary>
        /// <value>The selection.</value>
        public GameObject StartObject { get; set; }

        /// <summary>
        /// 当前触点碰撞数据
        /// </summary>
        /// <value>The hit.</value>
        public RaycastHit Hit { get; set; }

        /// <summary>
        /// 触发此手势的手指数
        /// </summary>
        /// <value>The fingers count.</value>
        public int FingerCount { get; set; }
    }

    /// <summary>
    /// 点击手势事件数；
    /// </summary>
    public class TapGestureEventData : GestureEventData
    {
        public TapGestureEventData() { }
    }

    /// <summary>
    /// 拖拽手势事件数据
    /// </summary>
    public class DragGestureEventData : GestureEventData
    {
        public DragGestureEventData() { }
        /// <summary>
        /// delta 
        /// </summary>
        public Vector2 DeltaMove { get; set; }

        /// <summary>
        /// 起始位置
        /// </summary>     
        public Vector2 StartPosition { get; set; }

        /// <summary>
        /// 上一位置
        /// </summary>
        /// <value>The last position.</value>
        public Vector2 LastPosition { get; set; }

        /// <summary>
        /// 当前位置
        /// </summary>
        public Vector2 Position { get; set; }
    }

    /// <summary>
    /// 缩放手势事件数据
    /// </summary>
    public class PinchGestureEventData : GestureEventData
    {
        public PinchGestureEventData() { }
        /// <summary>
        /// 数值
        /// </summary>
        /// <value>The value.</value>
        public float Value { get; set; }
    }
}
