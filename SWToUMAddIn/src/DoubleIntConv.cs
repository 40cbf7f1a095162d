/*
 * Reinterprets a double's eight bytes as two 32-bit integers and back without changing any bits;
 * each public method fills a temporary struct through a private constructor and reads the
 * overlapping fields.
 */
using System;

namespace SWToUMAddIn
{
    /*  double Int is e union, use in NURBS definition
                                            with initialize and convert methods
     */

    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct DoubleIntConv
    {
        /// <summary>
        /// Shares offset 0 with m_Double, m_Int2 taking bytes 4 to 7, so on little-endian hardware
        /// 1.0 unpacks to iOut1 = 0 and iOut2 = 1072693248.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0)]
        private Int32 m_Int1;
        [System.Runtime.InteropServices.FieldOffset(4)]
        private Int32 m_Int2;

        [System.Runtime.InteropServices.FieldOffset(0)]
        private Double m_Double;

        /// <summary>
        /// The fields overlap and the assignment made last wins, so the double is written after the
        /// integers are zeroed; in the other constructor the integers come last for the same
        /// reason.
        /// </summary>
        private DoubleIntConv(double dValue)
        {
            m_Int1 = 0;
            m_Int2 = 0;
            m_Double = dValue;
        }

        private DoubleIntConv(int iValue1, int iValue2)
        {
            m_Double = 0;
            m_Int1 = iValue1;
            m_Int2 = iValue2;
        }

        public static void Unpack(double dIn, out int iOut1, out int iOut2)
        {
            DoubleIntConv c = new DoubleIntConv(dIn);
            iOut1 = c.m_Int1;
            iOut2 = c.m_Int2;
        }

        public static void Pack(int iIn1, int iIn2, out double dOut)
        {
            DoubleIntConv c = new DoubleIntConv(iIn1, iIn2);
            dOut = c.m_Double;
        }
    }
}
