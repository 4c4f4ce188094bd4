/*
 * Wraps coroutines started through CoroutineManager in small objects. CoroutineWrap starts one
 * timer per entry in times, and when timer i ends it runs the action at the same index in
 * OverCoroutines. WaitCorourineWrap keeps the handle of the coroutine it started so that Stop can
 * cancel it. Its subclasses override Coroutine to run beforeFunction, wait on a condition or a
 * real-time delay, and then run afterFunction. WaitUntilCorourineWrap does the same condition wait
 * with its own fields but keeps no handle, so it cannot be stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 协程包装类
/// </summary>
public class CoroutineWrap
{
    /// <summary>
    /// 协程名
    /// </summary>
    public string name;

    /// <summary>
    /// 协程执行时间
    /// </summary>
    public List<float> times = new List<float>();

    /// <summary>
    /// C#方法协程的方法
    /// </summary>
    public List<Action> OverCoroutines = new List<Action>();

    /// <summary>
    /// Holds the handles from Begin, one per timer, which Stop cancels and clears. Calling Begin
    /// twice without Stop in between adds a second set of timers.
    /// </summary>
    private List<Coroutine> running = new List<Coroutine>();

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="name"> 协程名</param>
    public CoroutineWrap(string name)
    {
        this.name = name;
    }
    /// <summary>
    /// 开始协程
    /// </summary>
    public void Begin()
    {
        // The count is read once, so entries added to times while the loop runs are not started.
        for (int i = 0, length = times.Count; i < length; i++)
        {
            running.Add(CoroutineManager.StartCoroutine(Coroutine(i)));
        }
    }

    /// <summary>
    /// 停止协程
    /// </summary>
    public void Stop()
    {
        running.ForEach(CoroutineManager.StopCoroutine);
        running.Clear();
    }

    private IEnumerator Coroutine(int index)
    {
        yield return new WaitForSeconds(times[index]);
        // Missing or null actions are skipped, so times may be longer than OverCoroutines. For
        // example, times {1, 2} with one action runs that action after 1 s and does nothing after
        // 2 s.
        if (OverCoroutines.Count > index && OverCoroutines[index] != null)
        {
            OverCoroutines[index]();
        }
    }
}

/// <summary>
/// 等待协程包装类
/// </summary>
public class WaitCorourineWrap
{
    private Coroutine coroutine;

    /// <summary>
    /// 协程之前执行事件
    /// </summary>
    public Action beforeFunction;

    /// <summary>
    /// 协程之后执行事件
    /// </summary>
    public Action afterFunction;

    /// <summary>
    /// 执行协程
    /// </summary>
    public void Excute()
    {
        coroutine = CoroutineManager.StartCoroutine(Coroutine());
    }

    public void Stop()
    {
        CoroutineManager.StopCoroutine(coroutine);

    }

    /// <summary>
    /// The base version only waits one frame and runs neither beforeFunction nor afterFunction.
    /// </summary>
    protected virtual IEnumerator Coroutine()
    {
        yield return null;
    }
}

/// <summary>
/// 等待协程包装类
/// </summary>
public class WaitUntilCorourineWrap
{
    
    /// <summary>
    /// 延时之前执行事件
    /// </summary>
    public Action beforeUntilFunction;

    /// <summary>
    /// 延时之后执行事件
    /// </summary>
    public Action afterUntilFunction;

    /// <summary>
    /// 完成条件事件
    /// </summary>
    public Func<bool> completeEvent;

    /// <summary>
    /// 执行协程
    /// </summary>
    public void Excute()
    {
        CoroutineManager.StartCoroutine(Coroutine());
    }

    private IEnumerator Coroutine()
    {
        if (beforeUntilFunction != null)
        {
            beforeUntilFunction();
        }
        yield return new WaitUntil(completeEvent);
        if (afterUntilFunction != null)
        {
            afterUntilFunction();
        }
    }
}

public class WaitUntilCorourineWrapNew: WaitCorourineWrap
{
  /// <summary>
    /// 完成条件事件
    /// </summary>
    public Func<bool> completeEvent;

    protected override IEnumerator Coroutine()
    {
        if (beforeFunction != null)
        {
            beforeFunction();
        }
        yield return new WaitUntil(completeEvent);
        if (afterFunction != null)
        {
            afterFunction();
        }
    }
}

public class WaitTimeCorourineWrap: WaitCorourineWrap
{
    public float time;
    protected override IEnumerator Coroutine()
    {
        if (beforeFunction != null)
        {
            beforeFunction();
        }

        // This is a real-time wait, so the delay is measured in unscaled seconds and does not
        // stretch or shrink with Time.timeScale.
        yield return new WaitForSecondsRealtime(time);

        if (afterFunction != null)
        {
            afterFunction();
        }
    }

}
