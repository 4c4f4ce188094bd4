/*
 * Adds ForEach to any IEnumerable, running the action on each element in order.
 */
using System;
using System.Collections.Generic;

static class Extensions
{
    public static void ForEach<T>(this IEnumerable<T> ie
          , Action<T> action)
    {
        foreach (var i in ie)
        {
            action(i);
        }
    }
}
