namespace GameModel
{
    /// <summary>
    /// Integer 2D coordinate (a value type, so it works as a dictionary key).
    /// </summary>
    public struct IntVector2
    {
        public int x;
        public int y;
    }
}
