using System;

internal static class HashCodeGenerator {
	/// <summary>
	/// Computes the FNV hash of the given string
	/// </summary>
	internal static UInt32 ComputeStringHash(string s) {
		UInt32 hash = 0;
		// XOR each char in before multiplying, and products wrap at 32 bits; null returns 0.
		if (null != s) {
			hash = 2166136261;
			for (int i = 0; i < s.Length; i++) {
				hash = (((char)s[i]) ^ hash) * 16777619;
			}
		}
		return hash;
	}
}
