/*
 * Compares secure strings by copying both into unmanaged BSTRs and comparing them byte by byte. In
 * finally it zeroes and frees each copy, also when the loop returns early or a copy fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZenbeFen.DtmManager.Environment
{
    public static class SecureOperations
    {
        /// <summary>
        /// Compares the characters of two secure strings; two nulls are equal.
        /// </summary>
        public static bool Equals(SecureString first, SecureString second)
        {
            if (first == null || second == null)
                return first == second;
            // Equal lengths keep the loop inside both buffers.
            if (first.Length != second.Length)
                return false;

            IntPtr a = IntPtr.Zero, b = IntPtr.Zero;
            try
            {
                a = Marshal.SecureStringToBSTR(first);
                b = Marshal.SecureStringToBSTR(second);
                // A BSTR holds two bytes per character, so three characters mean bytes 0 to 5.
                for (int i = 0; i < first.Length * 2; i++)
                    if (Marshal.ReadByte(a, i) != Marshal.ReadByte(b, i))
                        return false;
                return true;
            }
            finally
            {
                if (a != IntPtr.Zero) Marshal.ZeroFreeBSTR(a);
                if (b != IntPtr.Zero) Marshal.ZeroFreeBSTR(b);
            }
        }
    }
}
