using System;
using System.Linq;
using SolroLor;
using Xunit;
using static SolroLor.SMSMessage.SMSFields;

namespace Tests
{
    public class SmsMessageTests
    {
        [Fact]
        public void PackGivesSubmitPduWithNumberWithoutPlusAndSevenBitText()
        {
            byte[] expected =
            {
                0x00,                                     // empty service centre address
                0x11, 0x00,                               // SMS-SUBMIT with validity, reference
                0x07, 0x81, 0x94, 0x21, 0x43, 0x05,       // 7 digits 4912345, swapped nibbles
                0x00, 0x00, 0xA7,                         // protocol, coding scheme, validity
                0x05, 0xE8, 0x32, 0x9B, 0xFD, 0x06,       // "hello" in 7-bit packing
            };

            Assert.Equal(expected, SMSPacker.Pack(new SMSMessage("+4912345", "hello")));
        }

        [Fact]
        public void UnpackReadsSenderAndTextOfReceivedPdu()
        {
            byte[] header =
            {
                0x07, 0x91, 0x94, 0x71, 0x01, 0x67, 0x00, 0xF0, // service centre address
                0x04,                                           // SMS-DELIVER
                0x07, 0x81, 0x94, 0x21, 0x43, 0x05,             // sender 4912345
                0x00, 0x00,                                     // protocol, coding scheme
                0x62, 0x21, 0x31, 0x21, 0x80, 0x00, 0x00,       // time stamp
            };

            byte[] hello = { 0x05, 0xE8, 0x32, 0x9B, 0xFD, 0x06 };

            SMSMessage sms = SMSPacker.Unpack(header.Concat(hello).ToArray());

            Assert.Equal("4912345", sms.PhoneNumber);
            Assert.Equal("hello", sms.Message);
            // Seven characters leave seven fill bits in the last byte, which are no character.
            byte[] unlocks = { 0x07, 0x75, 0x37, 0xFB, 0x3D, 0x5E, 0xCF, 0x01 };
            Assert.Equal("unlocks", SMSPacker.Unpack(header.Concat(unlocks).ToArray()).Message);
        }

        [Fact]
        public void AddressOfMoreThanTwentyDigitsIsRejected()
        {
            Assert.Throws<ApplicationException>(() => SMSPacker.Pack(new SMSMessage("123456789012345678901", "hi")));
        }
    }
}
