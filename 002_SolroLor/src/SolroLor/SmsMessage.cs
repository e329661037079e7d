/*
 * Builds and parses the byte form of a short text message as a phone-style PDU. SMSMessage holds a
 * phone number both as text and as one digit value per byte, along with the message text.
 * SMSFields turns a message into header fields, 7-bit packed text and a nibble-packed address.
 * SMSPacker.Pack lays those fields out in order into one array, and Unpack walks a received array
 * by offsets to rebuild an SMSMessage. Repack is the shared bit repacker for both the text and the
 * address digits.
 */
using System;
using System.Collections;
using System.Text;

namespace SolroLor
{
    public class SMSMessage
    {
        public string Message;
        public string PhoneNumber;
        public byte[] PhoneNumberDigits;
        public string ScaNumber;
        public byte[] ScaNumberBytes;

        public SMSMessage(byte[] phoneNumberDegits, string message)
        {
            PhoneNumberDigits = phoneNumberDegits;
            Message = message;
            PhoneNumber = "";
            // Appends each byte's decimal text, so digits {1,2,3} give "123"; a byte above 9 adds
            // two or three characters.
            foreach (byte pnd in phoneNumberDegits)
            {
                PhoneNumber += pnd;
            }
        }

        public SMSMessage(string phoneNumber, string message)
        {
            PhoneNumber = phoneNumber;
            Message = message;

            ArrayList lstpnd = new ArrayList();
            byte[] telbytes = Encoding.ASCII.GetBytes(phoneNumber);

            // Keeps only bytes 0x30 to 0x3F, so "+12-3" yields {1,2,3}; the characters ':' to '?'
            // also pass and become 10 to 15.
            foreach (byte b in telbytes)
            {
                if (b >= 0x30 && b < 0x40)
                {
                    lstpnd.Add((byte)(b - 0x30));
                }
            }
            PhoneNumberDigits = (byte[])lstpnd.ToArray(typeof(byte));
        }

        public class SMSFields
        {
            public byte[] serviceCenterAddress = new byte[12];
            public byte tpduTypeId;
            public byte messageReference;
            public byte[] address;
            public byte protocolId;
            public byte dataCodingScheme;
            public byte[] serviceCenterTimeStamp = new byte[SCTS_LENGTH];
            public byte[] validityPeriod = new byte[7];
            public byte userDataLength;
            public byte[] userData;
            public const int SCTS_LENGTH = 7;

            public SMSFields() { }

            /// <summary>
            /// Treats the input as a stream of bin-bit units, lowest bit first, and rewrites it as
            /// bout-bit units. Widening rounds the output up to hold leftover bits, and narrowing
            /// drops trailing bits that do not fill a whole unit. For example, 7 to 8 with "hi"
            /// (0x68, 0x69) has 14 bits, so 14/8 = 1 is rounded up to 2 bytes, 0xE8 then 0x34.
            /// </summary>
            public static byte[] Repack(byte[] bytes, int bin, int bout)
            {
                int dataLength = bytes.Length * bin;
                int newLength = bytes.Length * bin / bout;
                if (bin < bout && dataLength % bout != 0)
                {
                    newLength++;
                }
                else if (bin > bout && dataLength % bout != 0)
                {
                    dataLength -= dataLength % bout;
                }
                byte[] bOut = new byte[newLength];

                for (int i = 0; i < dataLength; i++)
                {
                    // Bit i comes from bit i % bin of input unit i / bin and lands at bit i % bout
                    // of output unit i / bout. Input bits at or above bin are never read, so the
                    // top bit of each ASCII byte is ignored when bin is 7.
                    bOut[i / bout] |= ((bytes[i / bin] & (1 << i % bin)) == 0 ? (byte)0 : (byte)(1 << (i % bout)));
                }
                return bOut;
            }

            public SMSFields(SMSMessage sms)
            {
                // A zero first byte marks an empty service centre address, which Pack then writes
                // as that single byte.
                serviceCenterAddress[0] = 0x0;
                tpduTypeId = 0x11;
                messageReference = 0;
                address = PackAddress(sms.PhoneNumberDigits);
                protocolId = 0;
                dataCodingScheme = 0;
                validityPeriod[0] = 0xa7;
                // The length counts characters, not packed bytes, because each character becomes
                // one 7-bit unit.
                userDataLength = (byte)Encoding.ASCII.GetByteCount(sms.Message);
                userData = Repack(Encoding.ASCII.GetBytes(sms.Message), 7, 8);
            }

            /// <summary>
            /// Output is the digit count, type byte 0x81, then two digits per byte, low nibble
            /// first. Digits {1,2,3} give 03 81 21 03, and the 20-digit cap keeps the result within
            /// 12 bytes.
            /// </summary>
            public static byte[] PackAddress(byte[] unpackAddress)
            {
                if (unpackAddress.Length > 20) throw new ApplicationException("SMSField : address too long");
                byte[] packedBytes = Repack(unpackAddress, 4, 8);
                byte[] packed = new byte[packedBytes.Length + 2];
                packed[0] = (byte)unpackAddress.Length;
                packed[1] = 0x81;
                for (int i = 0; i < packedBytes.Length; i++)
                {
                    packed[i + 2] = packedBytes[i];
                }
                return packed;
            }

            /// <summary>
            /// Expects the PackAddress layout: byte 0 is the digit count, byte 1 is skipped, and
            /// digits start at byte 2. With an odd count the high nibble of the last byte is not
            /// read.
            /// </summary>
            public static byte[] UnpackAddress(byte[] bin)
            {
                int telLength = bin[0];

                byte[] resbytes = new byte[telLength];
                for (int i = 0; i < telLength; i += 2)
                {
                    int pos = 2 + i / 2;
                    resbytes[i] = (byte)((bin[pos]) & 0xF);
                    if (i + 1 < telLength)
                    {
                        resbytes[i + 1] = (byte)(((bin[pos]) & 0xF0) >> 4);
                    }
                }

                return resbytes;
            }

            public class SMSPacker
            {
                public static byte[] Pack(SMSMessage sms)
                {
                    return Pack(new SMSMessage.SMSFields(sms));
                }

                protected static byte[] Pack(SMSMessage.SMSFields smsFields)
                {
                    // The 5 counts the single bytes for type, message reference, protocol id,
                    // coding scheme and user data length.
                    int smsLength = 5;
                    int serviceCenterAddressLength = 1;
                    // A first byte of 0 or 1 gives length 1 or 2; any other value is itself used
                    // as the byte count to copy, so the array must be at least that long.
                    if (smsFields.serviceCenterAddress[0] == 0) serviceCenterAddressLength = 1;
                    else if (smsFields.serviceCenterAddress[0] == 1) serviceCenterAddressLength = 2;
                    else serviceCenterAddressLength = smsFields.serviceCenterAddress[0];
                    smsLength += serviceCenterAddressLength;

                    int validityPeriodLength = 1;
                    smsLength += validityPeriodLength;

                    int addressLength = smsFields.address.Length;
                    smsLength += addressLength;

                    int userDataLength = smsFields.userData.Length;
                    smsLength += userDataLength;

                    // With the constructor's defaults, "hi" to "123" gives 5 + 1 + 1 + 4 + 2 = 13
                    // bytes.
                    byte[] packed = new byte[smsLength];
                    int idx = 0;
                    Array.Copy(smsFields.serviceCenterAddress, 0, packed, idx, serviceCenterAddressLength);
                    idx += serviceCenterAddressLength;
                    packed[idx++] = smsFields.tpduTypeId;
                    packed[idx++] = smsFields.messageReference;
                    Array.Copy(smsFields.address, 0, packed, idx, addressLength);
                    idx += addressLength;
                    packed[idx++] = smsFields.protocolId;
                    packed[idx++] = smsFields.dataCodingScheme;
                    // Only the first byte of validityPeriod is written, as validityPeriodLength is 1.
                    Array.Copy(smsFields.validityPeriod, 0, packed, idx, validityPeriodLength);
                    idx += validityPeriodLength;
                    packed[idx++] = smsFields.userDataLength;
                    Array.Copy(smsFields.userData, 0, packed, idx, userDataLength);
                    return packed;
                }

                /// <summary>
                /// Expects this layout: service centre length and address, type byte, address,
                /// protocol id, coding scheme, a 7-byte timestamp, user data length and packed
                /// text. It has no message reference, and it has a 7-byte field where Pack writes a
                /// 1-byte validity period.
                /// </summary>
                public static SMSMessage Unpack(byte[] bin)
                {
                    int idx = 0;

                    int scaLength = bin[idx];
                    idx++;
                    idx += scaLength;

                    // Skips the type byte so idx lands on the address digit count.
                    idx++;
                    int secondOctet = bin[idx];
                    // The address spans its count and type bytes plus one byte per two digits,
                    // rounded up, so 11 digits give 2 + 5 + 1 = 8.
                    int addrLength = 2 + secondOctet / 2 + secondOctet % 2;
                    byte[] fulladdr = new byte[addrLength];
                    Array.Copy(bin, idx, fulladdr, 0, addrLength);
                    byte[] address = SMSMessage.SMSFields.UnpackAddress(fulladdr);
                    idx += addrLength;

                    // Skips the protocol id.
                    idx++;
                    byte dataCodingScheme = bin[idx];
                    idx++;

                    byte[] sctimestamp = new byte[SMSFields.SCTS_LENGTH];
                    Array.Copy(bin, idx, sctimestamp, 0, SMSFields.SCTS_LENGTH);
                    idx += SMSFields.SCTS_LENGTH;

                    byte userLength = bin[idx];
                    idx++;

                    byte[] src = new byte[bin.Length - idx];
                    Array.Copy(bin, idx, src, 0, bin.Length - idx);

                    // All remaining bytes are decoded as 7-bit characters; userLength cuts off the
                    // trailing fill bits.
                    byte[] ud = SMSMessage.SMSFields.Repack(src, 8, 7);
                    // n packed bytes yield n*8/7 septets, rounded down; a userLength above that
                    // makes GetString throw.
                    string message = Encoding.ASCII.GetString(ud, 0, userLength);
                    return new SMSMessage(address, message);
                }
            }
        }
    }
}
