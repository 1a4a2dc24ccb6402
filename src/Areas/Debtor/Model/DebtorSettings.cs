namespace CustomerShop.Domain.Areas.Debtor.Model
{
    /// <summary>
    /// Terms is implicitly 1.
    /// </summary>
    public enum FileType
    {
        Logo = 0,
        Terms
    }

    /// <summary>
    /// The default 0 is mounting by Lanmenex.
    /// </summary>
    public enum MountingOptions
    {
        YesByLanmenex = 0,
        YesByDealer,
        No
    }

    /// <summary>
    /// The values are implicit from 0, so add new ones at the end.
    /// </summary>
    public enum FileFormat
    {
        Txt = 0,
        Pdf,
        Png,
        Gif,
        Jpg
    }
}
