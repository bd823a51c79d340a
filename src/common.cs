using System;

namespace velvitra
{
    public static class common
    {
        /// <summary>
        /// The four bytes of v, most significant first, joined by dots: 0x01020304 gives "1.2.3.4".
        /// </summary>
        public static String getVersionAsString(UInt32 v)
        {
            return String.Format("{0}.{1}.{2}.{3}", v >> 24, (v >> 16) & 0xFF, (v >> 8) & 0xFF, v & 0xFF);
        }
    }
}
