using System;
using System.Threading.Tasks;

public static class TaskExtension
{
    /// <summary>
    /// Observes a task that nobody awaits and logs its exception.
    /// </summary>
    public static async void WrapErrors(this Task task)
    {
        try
        {
            await task;
        }
        catch (Exception e)
        {
            GameUtility.Debugger.LogError(() => e.ToString());
        }
    }
}
