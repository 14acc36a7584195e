/*
 * ModifyBit sets or clears one bit by index, GetIntegerSomeBit reads one, and IsMatchByBit checks
 * the pattern's bits against a signature.
 */
using Xunit;

namespace Tests.Core
{
    public class GlobalMathBitTests
    {
        [Fact]
        public void ModifyBitSetsAndClearsOneBit()
        {
            int signature = GlobalMath.ModifyBit(0, 2, 1);
            signature = GlobalMath.ModifyBit(signature, 4, 1);
            // Bits 2 and 4 set: 4 + 16 = 20.
            Assert.Equal(0b10100, signature);
            Assert.Equal(0b00100, GlobalMath.ModifyBit(signature, 4, 0));
            // Clearing bit 3, already clear, leaves the value unchanged.
            Assert.Equal(0b10100, GlobalMath.ModifyBit(signature, 3, 0));
        }

        [Fact]
        public void BitReadsAndSignatureMatch()
        {
            Assert.Equal(1, GlobalMath.GetIntegerSomeBit(6, 1));
            Assert.Equal(0, GlobalMath.GetIntegerSomeBit(6, 0));
            // Every bit of 0b0110 is in 0b1110; 0b1010 lacks bit 2; an empty pattern matches.
            Assert.True(GlobalMath.IsMatchByBit(0b1110, 0b0110));
            Assert.False(GlobalMath.IsMatchByBit(0b1010, 0b0110));
            Assert.True(GlobalMath.IsMatchByBit(0b1010, 0));
        }
    }
}
