/*
 * Compares two byte arrays by content, returning true for the same reference or for equal lengths
 * with matching bytes at every index.
 */
using System;

/// <summary>
/// Byte array comparison utilities
/// </summary>
internal static class ByteArrayComparer
{
    internal static bool AreEqual(byte[] array1, byte[] array2)
    {
        // A null on either side throws rather than returning false, so two nulls never count as
        // equal.
        if (array1 == null || array2 == null)
        {
            throw new ArgumentNullException();
        }

        if (array1 == array2)
        {
            return true;
        }

        if (array1.Length != array2.Length)
        {
            return false;
        }

        for (var i = 0; i < array1.Length; i++)
        {
            if (array1[i] != array2[i])
            {
                return false;
            }
        }

        return true;
    }
}
