/*
 * Checks FixedPointMath on values where 10000 stands for 1, since 1.5 * 1.5 = 2.25 comes out as
 * 22500.
 */
using UnityEngine;
using Xunit;

public class FixedPointTests
{
	[Fact]
	public void FixedPointArithmeticTruncatesOrRoundsAsNamed()
	{
		Assert.Equal(22500L, FixedPointMath.fpm_mul(15000L, 15000L));
		// 3 * 5000 / 10000 = 1.5, truncated to 1, rounded to 2.
		Assert.Equal(1L, FixedPointMath.fpm_mul(3L, 5000L));
		Assert.Equal(2L, FixedPointMath.fpm_mul_r(3L, 5000L));
		Assert.Equal(6666L, FixedPointMath.fpm_div(20000L, 30000L));
		Assert.Equal(6667L, FixedPointMath.fpm_div_r(20000L, 30000L));
		// 1 * 10000 / 3 = 3333.3, rounded down.
		Assert.Equal(3333L, FixedPointMath.fpm_div_r(1L, 3L));
		Assert.Throws<System.DivideByZeroException>(() => FixedPointMath.fpm_div(1L, 0L));
		Assert.Equal(15000L, FixedPointMath.fpm_lerp(10000L, 20000L, 5000L));
		// -0.5 goes to block -1, so it floors rather than truncating.
		Assert.Equal(new Vector3Int(-1, 0, 1), new FixedPointMath.FPM_V3(-5000L, 0L, 15000L).toBlockCoordinates());
	}
}
