// Stand-in for Crosstales BadWord (chat filter): ManagerMask, which checks a search runs.
using System;

namespace Crosstales.BadWord
{
    [Flags]
    public enum ManagerMask
    {
        BadWord = 1,
        Domain = 2,
        Capitalization = 4,
        Punctuation = 8,
    }
}
