/*
 * Checks that WGD's field encoding changes a device string, decodes it back, and can't be
 * decrypted by MyAES128 with another key. The assembly attribute turns off parallel test runs for
 * every test here.
 */
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dm.Tests
{
    public class WGDTests
    {
        [Fact]
        public void EncodedFieldDecodesBackAndOnlyWithTheKey()
        {
            string sent = WGD.MBEMD5("guest-device-01");
            Assert.NotEqual("guest-device-01", sent);
            Assert.Equal("guest-device-01", WGD.MBDMD5(sent));
            Assert.ThrowsAny<Exception>(() => MyAES128.Decrypt(sent, "0123456789abcdef"));
        }
    }
}
