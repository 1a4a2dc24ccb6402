/// <summary>
/// Quality ratings with the same names and values as MarketSegmentType.
/// </summary>
public enum QualityRatings
{
    Undefined = 0,
    Premium = 1,
    Fashion = 2,
    Economy = 3
}
