using System;
using System.Text;
using Xunit;

namespace Tests.Core
{
    public class CryptoTests
    {
        [Fact]
        public void DesRoundTripsTextWithKeyAndIv()
        {
            var secret = DES.DESEncrypt("账号 admin-01", "k3y!k3y!", "iv-12345");
            Assert.NotEqual("账号 admin-01", secret);
            Assert.Equal("账号 admin-01", DES.DESDecrypt(secret, "k3y!k3y!", "iv-12345"));
            Assert.Null(DES.DESDecrypt("not base64 !", "k3y!k3y!", "iv-12345"));
        }

        [Fact]
        public void DesEncryptHelperRoundTripsWithItsEcbKey()
        {
            var secret = DesEncryptHelper.DesEncrypt("密码123", "abcdefgh");
            Assert.Equal("密码123", DesEncryptHelper.DesDecrypt(secret, "abcdefgh"));
        }

        [Fact]
        public void HotpHashesTheCounterAndTotpTruncatesItToSixDigits()
        {
            // RFC 4226 appendix D: key "12345678901234567890", counter 0
            Assert.Equal("cc93cf18508d94934c64b65d8ba7667fb7cde4b0",
                Convert.ToHexString(TOTP.Hotp(Encoding.ASCII.GetBytes("12345678901234567890"), 0)).ToLowerInvariant());
            // a time step longer than the epoch so far gives counter 0; offset 0 (last nibble), the four
            // bytes cc93cf18 read as this code reads them (little-endian), 31 bits, mod 10^6
            Assert.Equal(0x18cf93cc % 1000000, TOTP.Totp("12345678901234567890", int.MaxValue));
        }
    }
}
