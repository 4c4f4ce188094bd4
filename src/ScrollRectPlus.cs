/*
 * Extends the UI ScrollRect so that drag begin, drag move and drag end each raise a serializable
 * event carrying the PointerEventData. The event is raised after the base scroll handling for that
 * phase has run. Listeners can be bound in the Inspector or added in code through the read-only
 * properties.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class ScrollRectPlus : ScrollRect
{
    [SerializeField]
    private DragEvent _onDragMove = new DragEvent();

    [SerializeField]
    private DragEvent _onDragBegin = new DragEvent();

    [SerializeField]
    private DragEvent _onDragEnd = new DragEvent();

    #region Event

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        _onDragBegin.Invoke(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Raised whether or not the base call acted on this drag.
        _onDragMove.Invoke(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _onDragEnd.Invoke(eventData);
    }


    #endregion

    #region Public Properties

    /// <summary>
    /// Returns the serialized instance itself, so listeners added in code sit alongside the
    /// Inspector bindings.
    /// </summary>
    public DragEvent OnDragMove
    {
        get
        {
            return _onDragMove;
        }
    }

    public DragEvent OnDragBegin
    {
        get
        {
            return _onDragBegin;
        }
    }

    public DragEvent OnDragEnd
    {
        get
        {
            return _onDragEnd;
        }
    }

    #endregion

    /// <summary>
    /// The concrete subclass lets Unity serialize the generic event and show it in the Inspector.
    /// </summary>
    [Serializable]
    public class DragEvent : UnityEvent<PointerEventData>
    {
    }
}
