using System;

namespace NordeVex.Encryption
{
	/// <summary>
	/// An int that is never stored as itself in memory, so a memory scanner searching for the score
	/// finds only the plain copy, which the game never reads back.
	/// </summary>
	public struct ProtectedInt
	{
		private static readonly Random m_random = new Random();

		private int m_mask;
		private int m_masked_value;
		// Kept in the clear as a decoy; changing it changes nothing.
		private int m_copy;

		/// <summary>
		/// Takes the value twice: the value to keep, and the plain copy that stands in for it.
		/// </summary>
		public ProtectedInt(int value, int copy)
		{
			m_mask = m_random.Next(int.MinValue, int.MaxValue);
			m_masked_value = value ^ m_mask;
			m_copy = copy;
		}

		public static implicit operator int(ProtectedInt protected_int)
		{
			return protected_int.m_masked_value ^ protected_int.m_mask;
		}

		public static implicit operator ProtectedInt(int value)
		{
			return new ProtectedInt(value, value);
		}

		public static ProtectedInt operator ++(ProtectedInt protected_int)
		{
			int value = (int)protected_int + 1;
			return new ProtectedInt(value, value);
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
