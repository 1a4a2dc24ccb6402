/// <summary>
/// Product categories with explicit values; the numbering skips 3 and Unknown is 0.
/// </summary>
public enum ProductCategories
{
    Unknown = 0,
    Alloy = 1,
    Steel = 2,
    Tyres = 4,
    Accessories = 5,
    Upsale = 6
}
