/*
 * Lists which wheels of a vehicle get drive: rear, front, or all.
 */
namespace Game.Test
{
	
	/// <summary>
	/// <para>驱动车类型</para>
	/// </summary>
	[System.Serializable]
    public enum DriveType
    {
        RearWheelDrive,
        FrontWheelDrive,
        AllWheelDrive
    }
}
