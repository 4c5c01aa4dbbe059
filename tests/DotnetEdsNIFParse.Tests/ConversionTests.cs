/*
 * Checks the conversion helpers in NIFParseUtil: error codes to text, MAC, IPv4 and IPv6 addresses
 * to and from bytes, and fixed-width strings to and from zero-padded bytes. The class does not
 * derive from NativeTest, so no library setup or teardown runs around these tests.
 */
using DotnetEdsNIFParse;
using Xunit;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;

namespace DotnetEdsNIFParse.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ErrorToStringNamesDetailAndAreas()
        {
            Assert.Equal("OK", NIFParseUtil.ErrorToString(ErrorCode.EDS_ERR_OK));
            // The code is a bitwise OR of a base error and domain flags; the text gives the base
            // name, then " :: ", then the domains joined by " / ".
            Assert.Equal("SIZE :: ReadUInt32 / CEdsContainer_WSET", NIFParseUtil.ErrorToString(
                ErrorCode.EDS_ERR_SIZE | ErrorCode.EDS_ERR_DOMAIN_ReadUInt32 | ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_WSET));
            // A code with no known name prints as its decimal value, so 0x1234 gives 4660,
            // followed by an empty domain list.
            Assert.Equal("4660 :: ", NIFParseUtil.ErrorToString((ErrorCode)0x1234));
        }

        [Fact]
        public void AddressesRoundTrip()
        {
            byte[] bytes;
            string text;
            // MAC text is six two-digit hex bytes separated by dashes, and it formats back in
            // upper case.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.MacAddressToBytes("00-1A-2B-3C-4D-FF", out bytes));
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0xFF }, bytes);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.ByteToMacAddress(bytes, out text));
            Assert.Equal("00-1A-2B-3C-4D-FF", text);

            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.V4addressStringToBytes("192.168.100.10", out bytes));
            Assert.Equal(new byte[] { 192, 168, 100, 10 }, bytes);
            Assert.Equal("192.168.100.10", NIFParseUtil.V4addressString(bytes));

            // The IPv6 text form here is sixteen decimal byte values separated by colons, and it
            // must round-trip unchanged.
            string v6 = "254:128:0:0:0:0:0:0:2:1:3:255:254:4:5:6";
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.V6addressStringToBytes(v6, out bytes));
            Assert.Equal(16, bytes.Length);
            Assert.Equal(v6, NIFParseUtil.V6addressString(bytes));
        }

        [Fact]
        public void MalformedAddressesAreRejected()
        {
            byte[] bytes;
            // A non-hex digit, an octet above 255, or the compressed hexadecimal IPv6 form each
            // give INVALID_PARAMETER and leave the output null.
            Assert.Equal(ErrorCode.EDS_ERR_INVALID_PARAMETER, NIFParseUtil.MacAddressToBytes("00-1G-2B-3C-4D-5E", out bytes));
            Assert.Null(bytes);
            Assert.Equal(ErrorCode.EDS_ERR_INVALID_PARAMETER, NIFParseUtil.V4addressStringToBytes("192.168.256.1", out bytes));
            Assert.Null(bytes);
            Assert.Equal(ErrorCode.EDS_ERR_INVALID_PARAMETER, NIFParseUtil.V6addressStringToBytes("fe80::1", out bytes));
            Assert.Null(bytes);
            // A 3-byte array is not formatted as an address; the result is the text "invalid"
            // instead of an error code.
            Assert.Equal("invalid", NIFParseUtil.V4addressString(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void StringsAndBytes()
        {
            string text;
            // Conversion stops at the first zero byte, so "ab" is returned even though four bytes
            // are allowed; with no zero byte, the length argument cuts "abcd" to "abc".
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.ByteToString(new byte[] { 0x61, 0x62, 0, 0x63 }, 4, out text));
            Assert.Equal("ab", text);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.ByteToString(new byte[] { 0x61, 0x62, 0x63, 0x64 }, 3, out text));
            Assert.Equal("abc", text);

            byte[] bytes;
            // The string is zero-padded to the requested width; a string longer than the width
            // fails with SIZE and a null output.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.StringToBytes("ab", 4, out bytes));
            Assert.Equal(new byte[] { 0x61, 0x62, 0, 0 }, bytes);
            Assert.Equal(ErrorCode.EDS_ERR_SIZE, NIFParseUtil.StringToBytes("abcde", 4, out bytes));
            Assert.Null(bytes);
        }
    }
}
