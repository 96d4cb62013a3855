/*
 * Bit flags that combine with OR; for example, Control | Shift is 6.
 */
using System;

namespace DralaviaNote
{
  [Flags]
  public enum ModifierKeys : uint
  {
    Alt = 1,
    Control = 2,
    Shift = 4,
    Win = 8
  }
}
