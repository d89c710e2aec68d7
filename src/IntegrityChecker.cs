/*
 * Derives a 64-bit key from the assembly's public key token, its simple name and the metadata
 * tokens of its nested types. The key is cached in encrypted form and used to XOR byte arrays in
 * place. Each entry point first checks that its calling assembly, and the method three frames up
 * the stack, belong to this assembly. Failing calls get 0 or leave data unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class IntegrityChecker
{
	/// <summary>
	/// The constructor stores the encryption of 0, which Decrypt turns back into 0, marking the key
	/// as not yet computed.
	/// </summary>
	private static TeaCipher cipher = new TeaCipher();

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static long ComputeKey()
	{
		if (Assembly.GetCallingAssembly() != typeof(IntegrityChecker).Assembly || !IsTrustedCall())
		{
			return 0L;
		}

		long key;
		// The lock lets only one thread compute and store the key; later calls just decrypt it. A
		// computed key that happens to be 0 looks uncomputed and is rebuilt on every call.
		lock (cipher)
		{
			key = cipher.Decrypt();
			if (key == 0L)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				List<byte> bytes = new List<byte>();
				AssemblyName name;
				try
				{
					name = assembly.GetName();
				}
				catch
				{
					name = new AssemblyName(assembly.FullName);
				}

				byte[] publicKeyToken = name.GetPublicKeyToken();
				if (publicKeyToken != null && publicKeyToken.Length == 0)
				{
					publicKeyToken = null;
				}
				if (publicKeyToken != null)
				{
					bytes.AddRange(publicKeyToken);
				}
				bytes.AddRange(Encoding.Unicode.GetBytes(name.Name));

				int typeToken = GetMetadataToken(typeof(IntegrityChecker));
				int offset = OffsetProvider.ComputeOffset();
				// Bytes of the type token and the offset are interleaved in this fixed order;
				// reordering them changes the key.
				bytes.Add((byte)typeToken);
				bytes.Add((byte)offset);
				bytes.Add((byte)(typeToken >> 8));
				bytes.Add((byte)(offset >> 16));
				bytes.Add((byte)(typeToken >> 16));
				bytes.Add((byte)(offset >> 8));
				bytes.Add((byte)(typeToken >> 24));
				bytes.Add((byte)(offset >> 24));

				int count = bytes.Count;
				ulong hash = 0ul;
				// Each input byte is added and spread with shift-add and shift-xor steps, then
				// zeroed in the list. ulong arithmetic wraps on overflow, and three final steps
				// mix the last bytes through the whole value.
				for (int i = 0; i != count; i++)
				{
					hash += bytes[i];
					hash += hash << 20;
					hash ^= hash >> 12;
					bytes[i] = 0;
				}
				hash += hash << 6;
				hash ^= hash >> 22;
				hash += hash << 30;

				key = (long)hash;
				key ^= -742667733039928575L;
				cipher.Encrypt(key);
			}
		}
		return key;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ApplyMask(byte[] data)
	{
		if (Assembly.GetCallingAssembly() != typeof(IntegrityChecker).Assembly || !IsTrustedCall())
		{
			return;
		}

		// Mask bytes come from the key in a fixed shuffled order. Each data byte is XORed with
		// mask[i & 7] + i truncated to a byte: i = 9 uses mask[1] + 9, so a mask byte of 250 gives
		// 3. Running the method twice with the same key restores the data.
		long key = ComputeKey();
		byte[] mask = new byte[8];
		mask[0] = (byte)key;
		mask[1] = (byte)(key >> 40);
		mask[2] = (byte)(key >> 56);
		mask[3] = (byte)(key >> 48);
		mask[4] = (byte)(key >> 32);
		mask[5] = (byte)(key >> 24);
		mask[6] = (byte)(key >> 16);
		mask[7] = (byte)(key >> 8);

		int length = data.Length;
		for (int i = 0; i != length; i++)
		{
			data[i] ^= (byte)(mask[i & 7] + i);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCall()
	{
		if (!IsTrustedCaller())
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCaller()
	{
		// Frame 0 is this method, frame 1 is IsTrustedCall and frame 2 is the method doing the
		// check, so frame 3 is that method's caller. NoInlining on all of them keeps the count
		// valid. A missing frame, a frame declared on RuntimeMethodHandle, or a type from another
		// assembly fails.
		StackTrace stackTrace = new StackTrace();
		StackFrame frame = stackTrace.GetFrame(3);
		MethodBase method = frame == null ? null : frame.GetMethod();
		Type declaringType = method == null ? null : method.DeclaringType;
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			return false;
		}
		if (declaringType == null)
		{
			return false;
		}
		if (declaringType.Assembly != typeof(IntegrityChecker).Assembly)
		{
			return false;
		}
		return true;
	}

	private static int GetMetadataToken(Type type)
	{
		return type.MetadataToken;
	}

	/// <summary>
	/// Keeps a 64-bit value as two encrypted 32-bit halves. Decrypt runs Encrypt's 32 rounds in
	/// reverse from the final sum, so it returns the last value passed to Encrypt.
	/// </summary>
	private sealed class TeaCipher
	{
		private int _low;
		private int _high;

		internal TeaCipher()
		{
			Encrypt(0L);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal long Decrypt()
		{
			// Untrusted callers get a fixed nonzero value instead of the stored one.
			if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly)
			{
				return 2918384L;
			}
			if (!IsTrustedCall())
			{
				return 2918384L;
			}

			int[] key = new int[] { -2018264291, 1723949924, -1091514251, 1413211492 };
			int low = _low;
			int high = _high;
			int delta = -1640531527;
			int sum = -957401312;
			for (int round = 0; round != 32; round++)
			{
				high -= (low << 4 ^ low >> 5) + low ^ sum + key[sum >> 11 & 3];
				sum -= delta;
				low -= (high << 4 ^ high >> 5) + high ^ sum + key[sum & 3];
			}
			for (int i = 0; i != 4; i++)
			{
				key[i] = 0;
			}

			// The low half goes through uint so that a negative low word such as -1 fills only the
			// bottom 32 bits instead of sign-extending over the high half.
			ulong result = (ulong)high << 32;
			result |= (uint)low;
			return (long)result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Encrypt(long value)
		{
			if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly)
			{
				return;
			}
			if (!IsTrustedCall())
			{
				return;
			}

			int[] key = new int[] { -2018264291, 1723949924, -1091514251, 1413211492 };
			int delta = -1640531527;
			int low = (int)value;
			int high = (int)(value >> 32);
			int sum = 0;
			for (int round = 0; round != 32; round++)
			{
				low += (high << 4 ^ high >> 5) + high ^ sum + key[sum & 3];
				sum += delta;
				high += (low << 4 ^ low >> 5) + low ^ sum + key[sum >> 11 & 3];
			}
			for (int i = 0; i != 4; i++)
			{
				key[i] = 0;
			}

			_low = low;
			_high = high;
		}
	}

	private sealed class SeedProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeSeed()
		{
			return MathOps.Combine(GetMetadataToken(typeof(SeedProvider)), MathOps.Fold(MathOps.Offset(GetMetadataToken(typeof(SaltProvider)), GetMetadataToken(typeof(OffsetProvider))), MathOps.Fold(GetMetadataToken(typeof(SizeProvider)) ^ 100926280, SaltProvider.ComputeSalt())));
		}
	}

	private sealed class OffsetProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeOffset()
		{
			// Like the other providers, this depends only on metadata tokens of the nested types,
			// so it is fixed for a given build; only this offset feeds ComputeKey directly.
			return MathOps.Fold(MathOps.Offset(GetMetadataToken(typeof(ShiftProvider)), MathOps.Fold(GetMetadataToken(typeof(OffsetProvider)), GetMetadataToken(typeof(SaltProvider)))), SeedProvider.ComputeSeed());
		}
	}

	private sealed class MaskProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeMask()
		{
			return MathOps.Fold(GetMetadataToken(typeof(MaskProvider)), MathOps.Combine(GetMetadataToken(typeof(OffsetProvider)), MathOps.Offset(GetMetadataToken(typeof(ShiftProvider)), MathOps.Fold(GetMetadataToken(typeof(SizeProvider)), MathOps.Combine(GetMetadataToken(typeof(SaltProvider)), GetMetadataToken(typeof(SeedProvider)))))));
		}
	}

	private sealed class SaltProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeSalt()
		{
			return MathOps.Offset(MathOps.Offset(SizeProvider.ComputeSize(), MathOps.Combine(GetMetadataToken(typeof(SaltProvider)), ShiftProvider.ComputeShift())), GetMetadataToken(typeof(SeedProvider)));
		}
	}

	private sealed class ShiftProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeShift()
		{
			return MathOps.Combine(GetMetadataToken(typeof(SizeProvider)), GetMetadataToken(typeof(MaskProvider)) ^ MathOps.Offset(GetMetadataToken(typeof(ShiftProvider)), MathOps.Fold(GetMetadataToken(typeof(SeedProvider)), MaskProvider.ComputeMask())));
		}
	}

	private static class MathOps
	{
		internal static int Combine(int a, int b)
		{
			return a ^ (b - 1057370429);
		}

		internal static int Offset(int a, int b)
		{
			return unchecked((a + 1353362146) ^ (b + 39911413));
		}

		internal static int Fold(int a, int b)
		{
			return a ^ ((b - 393135309) ^ (a - b));
		}
	}

	private sealed class SizeProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeSize()
		{
			return unchecked(MathOps.Fold(MathOps.Combine(ShiftProvider.ComputeShift() ^ 527758446, GetMetadataToken(typeof(MaskProvider))), MathOps.Offset(GetMetadataToken(typeof(OffsetProvider)) ^ GetMetadataToken(typeof(SeedProvider)), -274565613)));
		}
	}
}
