namespace DralaviaNote
{
  /// <summary>
  /// HotKeys are 32bits.
  /// 16 bit of modifiers + 16bit of the key
  /// Here is bitset of the first 16 bits
  /// </summary>
  public enum SpecialHotKeyType
  {
    /// <summary>
    /// The modifier sits in the upper 16 bits with a zero key, for example Shift gives 4 * 0x10000
    /// = 0x40000.
    /// </summary>
    SHIFTx2 = (int)ModifierKeys.Shift * 0x10000,
    CTRLx2 = (int)ModifierKeys.Control * 0x10000,
    ALTx2 = (int)ModifierKeys.Alt * 0x10000
  }

  /// <summary>
  /// Settings store the integer, so reordering members changes saved choices.
  /// </summary>
  public enum HotkeyType
  {
    SHIFTx2,
    CTRLx2,
    ALTx2,
    CUSTOM
  }

  public enum DockingType
  {
    NONE,
    LEFT,
    RIGHT
  }
}
