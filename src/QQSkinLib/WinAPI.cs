/*
 * Splits a packed 32-bit message value into 16-bit halves. The short cast keeps the sign, so a
 * half of 0xFFFF gives -1.
 */
namespace QQSkinLib
{
    /// <summary>
    /// 消息参数的拆分
    /// </summary>
    class WinAPI
    {
        //低位字：屏幕点的x（有符号，多屏时可为负）
        public static int LOWORD(int value)
        {
            return (short)(value & 0xFFFF);
        }

        //高位字：屏幕点的y
        public static int HIWORD(int value)
        {
            return (short)((value >> 16) & 0xFFFF);
        }
    }
}
