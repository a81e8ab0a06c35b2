using System;
using System.Collections.Generic;

namespace ResourceText
{
    /// <summary>
    /// 冻结单（OparateStorageFreeze）的字符串表，按偏移取
    /// </summary>
    internal static class Lookup
    {
        private static readonly Dictionary<int, string> _strings = new Dictionary<int, string>
        {
        };

        internal static string D75ygOBQH(int arg_offset)
        {
            string v_text;
            if (!_strings.TryGetValue(arg_offset, out v_text))
            {
                throw new ArgumentOutOfRangeException("arg_offset", arg_offset, "unknown string offset");
            }
            return v_text;
        }
    }
}
