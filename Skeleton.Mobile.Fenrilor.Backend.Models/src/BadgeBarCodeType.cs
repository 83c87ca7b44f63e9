namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Code printed for an accreditation; None shows no code.
    /// </summary>
    public enum BadgeBarCodeType
    {
        None,
        QrCode,
        Code128
    }
}
