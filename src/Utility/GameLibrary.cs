using System.Threading.Tasks;

namespace GameLibrary
{
    public static class IntUtility
    {
        /// <summary>
        /// Truncates toward zero.
        /// </summary>
        public static int ToInt(float value)
        {
            return (int)value;
        }
    }

    public static class ThreadUtility
    {
        public static Task Delay(int milliseconds)
        {
            return Task.Delay(milliseconds);
        }
    }
}
