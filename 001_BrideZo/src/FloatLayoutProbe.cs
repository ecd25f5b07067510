/*
 * Checks once, in the static constructor, whether a float written through a field overlapping a
 * uint reads back as an expected bit pattern.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct FloatLayoutProbe
{
	public static bool FloatLayoutOk;

	[FieldOffset(0)]
	private uint bits;

	[FieldOffset(0)]
	private float value;

	static FloatLayoutProbe()
	{
		FloatLayoutProbe probe = default(FloatLayoutProbe);
		probe.value = 81679029f;
		FloatLayoutOk = probe.bits == 1285278295;
	}
}
