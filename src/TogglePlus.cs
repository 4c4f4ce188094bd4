/*
 * Throttles toggle clicks. A click reaches the base Toggle only when more than DisabledCD
 * timestamp units have passed since the last accepted click. On every value change it raises
 * showEvent with isOn, then hideEvent with its inverse, then the selected event with toggleId.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class TogglePlus : Toggle
{
    /// <summary>
    /// Awake sets this to the sibling index. Init called after Awake overrides it.
    /// </summary>
    public int toggleId;
    /// <summary>
    /// Static, so one value applies to all instances.
    /// </summary>
    public static int DisabledCD = 618;
    /// <summary>
    /// Starts at 0 and is updated only when a click is accepted.
    /// </summary>
    private long LastClickTime;

    #region Event

    #region Event
    [Serializable]
    public class TogglePlusSelectedEvent : UnityEvent<int> { }

    [Serializable]
    public class GameObjectShowEvent : UnityEvent<bool> { }

    [Serializable]
    public class GameObjectHideEvent : UnityEvent<bool> { }
    #endregion

    public TogglePlusSelectedEvent onTogglePlusSelectedEvent = new TogglePlusSelectedEvent();



    public GameObjectShowEvent showEvent = new GameObjectShowEvent();
    public GameObjectHideEvent hideEvent = new GameObjectHideEvent();
    #endregion

    #region Events

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Example: with DisabledCD 618 and an accepted click at 500, a click at 1000 differs by
        // 500 and is dropped. The next click at 1200 passes.
        if (DateTimeExtension.HighAccuracyTimestamp(DateTimeExtension.Now) - LastClickTime > DisabledCD)
        {
            LastClickTime = DateTimeExtension.HighAccuracyTimestamp(DateTimeExtension.Now);
            base.OnPointerClick(eventData);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        toggleId = transform.GetSiblingIndex();
        onValueChanged.AddListener(OnToggleChanged);
    }

    public void Init(int id)
    {
        toggleId = id;
    }

    #endregion

    #region Common Events Function
    public void OnToggleChanged(bool isActive)
    {
        // Toggle updates isOn before raising onValueChanged, so this matches the ignored argument.
        showEvent.Invoke(isOn);
        hideEvent.Invoke(!isOn);
        onTogglePlusSelectedEvent.Invoke(toggleId);
    }

    private void SetGameObjectsActive(GameObject[] objs, bool active)
    {
        var len = objs.Length;
        for (var i = 0; i < len; i++)
        {
            objs[i].SetActive(active);
        }
    }
    #endregion
}
