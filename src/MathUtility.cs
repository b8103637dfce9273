public static class MathUtility
{
	/// <summary>
	/// value modulo modulus in [0, modulus), also for negative values.
	/// </summary>
	public static int Mod(int value, int modulus)
	{
		int r = value % modulus;
		return r < 0 ? r + modulus : r;
	}
}
