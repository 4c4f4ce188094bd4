/*
 * Wraps Task.Delay so callers can wait asynchronously for milliseconds.
 */
using System.Threading.Tasks;

namespace GameLibrary
{
    public static class ThreadUtility
    {
        public static Task Delay(int milliseconds)
        {
            return Task.Delay(milliseconds);
        }
    }
}
