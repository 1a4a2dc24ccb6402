/*
 * Carries state between pieces of DOM text being written: spacing flags, a list index and a
 * first-text flag. The first-text flag lives in a reference wrapper, so every holder of the same
 * wrapper sees it update.
 */
namespace CustomerShop.Domain.Areas.CRM
{
  internal class PreceedingDomTextInfo
  {
    public readonly BoolWrapper IsFirstTextOfDocWritten;

    public PreceedingDomTextInfo(BoolWrapper isFirstTextOfDocWritten)
    {
      IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
    }

    public bool WritePrecedingWhiteSpace { get; set; }
    public bool LastCharWasSpace { get; set; }
    public int ListIndex { get; set; }
  }

  /// <summary>
  /// Converting from bool always creates a new wrapper, so the result shares nothing with existing
  /// holders.
  /// </summary>
  internal class BoolWrapper
  {
    public bool Value { get; set; }

    public static implicit operator bool(BoolWrapper boolWrapper)
    {
      return boolWrapper.Value;
    }
    public static implicit operator BoolWrapper(bool boolWrapper)
    {
      return new BoolWrapper() { Value = boolWrapper };
    }
  }
}
