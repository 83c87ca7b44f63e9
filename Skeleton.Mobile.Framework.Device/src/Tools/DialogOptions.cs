/*
 * Dialog options: keyboard kind for entry fields and toast length.
 */
#region Using

#endregion

namespace Skeleton.Mobile.Framework.Device.Tools
{
    public enum KeyboardType
    {
        Text,
        Numeric
    }

    public enum Length
    {
        Short,
        Long
    }
}
