/*
 * Reads four bytes from Addr little-endian as a signed 32-bit value, e.g. 00 00 00 80 gives
 * -2147483648.
 */
namespace n_Data
{
    public static class Data
    {
        //从4个字节读取32位整数
        public static long GetLong(byte[] BASE, int Addr)
        {
            long v = BASE[Addr];
            v += BASE[Addr + 1] * 256u;
            v += BASE[Addr + 2] * 256u * 256;
            v += BASE[Addr + 3] * 256u * 256 * 256;
            if ((v & 0x80000000) != 0)
            {
                v = -((v ^ 0xFFFFFFFF) + 1);
            }
            return v;
        }
    }
}
