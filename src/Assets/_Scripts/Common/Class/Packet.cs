/// <summary>
/// Static helpers that read and write little-endian integers in byte arrays; the packet types in
/// UNIOCtrlDefs use them. Each byte is masked with 0xff and shifted into place, so the bytes {0x34,
/// 0x12} read as 0x1234. The one-argument int reader accepts 1, 2 or 4 bytes and returns 0 for any
/// other length. The long reader casts to long from the fourth byte on, so that byte does not
/// become the int sign bit and the higher shifts are not taken modulo 32.
/// </summary>
public class Packet
{
    public static short byteArrayToShort_Little(byte[] byt, int nBeginPos)
    {
        return (System.Int16)((byt[nBeginPos + 0] & 0xff) | (System.Int16)((byt[nBeginPos + 1] & 0xff) << 8));
    }

    public static int byteArrayToInt_Little(byte[] byt, int nBeginPos)
    {
        return (byt[nBeginPos + 0] & 0xff) | (byt[nBeginPos + 1] & 0xff) << 8 | (byt[nBeginPos + 2] & 0xff) << 16 | (byt[nBeginPos + 3] & 0xff) << 24;
    }
    public static int byteArrayToInt_Little(byte[] byt)
    {
        if (byt.Length == 1)
        {
            return byt[0] & 0xff;
        }
        if (byt.Length == 2)
        {
            return (byt[0] & 0xff) | (byt[1] & 0xff) << 8;
        }
        if (byt.Length == 4)
        {
            return (byt[0] & 0xff) | (byt[1] & 0xff) << 8 | (byt[2] & 0xff) << 16 | (byt[3] & 0xff) << 24;
        }
        return 0;
    }

    public static long byteArrayToLong_Little(byte[] byt, int nBeginPos)
    {
        return (byt[nBeginPos + 0] & 0xff) | (byt[nBeginPos + 1] & 0xff) << 8 | (byt[nBeginPos + 2] & 0xff) << 16 | (long)(byt[nBeginPos + 3] & 0xff) << 24 | (long)(byt[nBeginPos + 4] & 0xff) << 32 | (long)(byt[nBeginPos + 5] & 0xff) << 40 | (long)(byt[nBeginPos + 6] & 0xff) << 48 | (long)(byt[nBeginPos + 7] & 0xff) << 56;
    }

    public static byte[] intToByteArray_Little(int value)
    {
        uint i = (uint)value;
        return new byte[] { 
          (byte)(i & 0xff), 
          (byte)((i >> 8) & 0xff), 
          (byte)((i >> 0x10) & 0xff), 
          (byte)((i >> 0x18) & 0xff) };
    }

    public static byte[] shortToByteArray_Little(short value)
    {
        ushort i = (ushort)value;
        return new byte[] {(byte)(i & 0xff),(byte)((i >> 8) & 0xff)};
    }
}
