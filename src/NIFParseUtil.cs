/*
 * Wraps the native container calls in NIFParseWrap with typed get and set helpers for bool,
 * 32-bit, 64-bit, byte-array and string containers. Each helper first asks for the container's
 * data type, then its reported size, and only then reads or writes, so a call on the wrong kind of
 * container fails before any data moves. Errors come back as ErrorCode values rather than
 * exceptions. Helpers that turn those codes into text separate the detail code from the domain
 * flag bits. The remaining static methods convert between byte arrays and ASCII strings, MAC
 * address text, and IPv4 or IPv6 text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;
using EdsDataType = DotnetEdsNIFParse.NIFParseWrap.EdsDataType;
using ContainerID = DotnetEdsNIFParse.NIFParseWrap.ContainerID;

namespace DotnetEdsNIFParse
{
   /// <summary>
   /// Holds no fields, so calls can be made in any order and share nothing between them.
   /// </summary>
   public class NIFParseUtil
   {
      //false or true
      //C++ types do not completely match with C# types, so it is safer to use SizeOf to check data size.
      public static ErrorCode GetBoolData(IntPtr inRef, ContainerID inId, out bool outBool)
      {
         //Marshal.SizeOf Cannot be used for bool
         uint _bool = 0;
         // Reads a bool container in three gated steps: type check, size check, then the read into
         // a uint local. Each step runs only when the one before returned EDS_ERR_OK, so err ends
         // as the first failure met.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.BoolContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               // Marshal.SizeOf of a uint is 4, so a container reporting any other byte count
               // fails with EDS_ERR_SIZE before the native read writes into the 4-byte local.
               if (dataSize != Marshal.SizeOf(_bool))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpGetContainerData(inRef, inId, out _bool);
            }
         }
         // Any nonzero value read counts as true, and on any error the output is forced to false
         // whatever _bool holds.
         outBool = (err == ErrorCode.EDS_ERR_OK && _bool != 0);
         return err;
      }
      //uint32
      public static ErrorCode GetUInt32Data(IntPtr inRef, ContainerID inId, out uint outData)
      {
         // The output is zeroed first so callers see 0 after any early failure. It then follows
         // the same type, size and read sequence as GetBoolData.
         outData = 0;
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.UInt32Container)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               // The container must report exactly 4 bytes, the SizeOf a uint; for example, one
               // reporting 8 fails with EDS_ERR_SIZE.
               if (dataSize != Marshal.SizeOf(outData))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpGetContainerData(inRef, inId, out outData);
            }
         }
         return err;
      }
      //uint64
      public static ErrorCode GetUInt64Data(IntPtr inRef, ContainerID inId, out ulong outData)
      {
         // Same sequence as GetUInt32Data, but requires UInt64Container and exactly 8 bytes, which
         // is Marshal.SizeOf of a ulong.
         outData = 0;
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.UInt64Container)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != Marshal.SizeOf(outData))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpGetContainerData(inRef, inId, out outData);
            }
         }
         return err;
      }
      //bytes
      public static ErrorCode GetByteData(IntPtr inRef, ContainerID inId, out byte[] outData)
      {
         // Has no fixed size to check against; the buffer is sized from whatever the container
         // reports.
         outData = null;
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.BytesContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               // A reported size of zero yields an empty array. The array is passed by ref for the
               // native call to fill, and if that read fails outData still holds the allocated
               // array rather than null.
               outData = new byte[dataSize];
               err = NIFParseWrap.EdsCfpGetContainerData(inRef, inId, ref outData);
            }
         }
         return err;
      }
      //string
      public static ErrorCode GetStringData(IntPtr inRef, ContainerID inId, out string outString)
      {
         // Fetches the raw bytes the same way GetByteData does, then decodes them through
         // ByteToString. The string output is null unless every step succeeds.
         ErrorCode err;
         byte[] inBytes = null;
         string yourString = null;
         //get data type
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.StringContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            //get data size
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               inBytes = new byte[dataSize];
               err = NIFParseWrap.EdsCfpGetContainerData(inRef, inId, ref inBytes);
            }
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            // The full buffer length is the cap, so a buffer with no zero byte decodes entirely. A
            // decode failure resets the string to null but keeps ByteToString's error code.
            err = ByteToString(inBytes, inBytes.Length, out yourString);
            if (err != ErrorCode.EDS_ERR_OK)
            {
               yourString = null;
            }
         }
         outString = yourString;
         return err;
      }
      public static ErrorCode SetBoolData(IntPtr inRef, ContainerID inId, bool inData)
      {
         // Mirrors the read path: type check, then the container's reported size must equal
         // Marshal.SizeOf(inData) before the value reaches the native setter.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.BoolContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != Marshal.SizeOf(inData))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpSetContainerData(inRef, inId, inData);
            }
         }
         return err;
      }
      //uint32
      public static ErrorCode SetUInt32Data(IntPtr inRef, ContainerID inId, uint inData)
      {
         // Writes only when the container is a UInt32Container reporting exactly 4 bytes; a write
         // never changes the container's size.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.UInt32Container)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != Marshal.SizeOf(inData))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpSetContainerData(inRef, inId, inData);
            }
         }
         return err;
      }
      //uint64
      public static ErrorCode SetUInt64Data(IntPtr inRef, ContainerID inId, ulong inData)
      {
         // Same gate as SetUInt32Data, with UInt64Container and 8 bytes.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.UInt64Container)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != Marshal.SizeOf(inData))
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               err = NIFParseWrap.EdsCfpSetContainerData(inRef, inId, inData);
            }
         }
         return err;
      }
      //byteArray
      public static ErrorCode SetByteData(IntPtr inRef, ContainerID inId, byte[] inBytes)
      {
         // The array must be exactly as long as the container's current size. For example, a
         // 6-byte container rejects a 4-byte array with EDS_ERR_SIZE, so callers must pad or trim
         // first.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.BytesContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != inBytes.Length)
                  err = ErrorCode.EDS_ERR_SIZE;
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               // The bytes are copied into unmanaged memory for the native setter and released
               // right after the call returns. The pointer is valid only for the duration of that
               // call.
               IntPtr intPtr = Marshal.AllocHGlobal(inBytes.Length);
               Marshal.Copy(inBytes, 0, intPtr, inBytes.Length);
               err = NIFParseWrap.EdsCfpSetContainerData(inRef, inId, dataType, dataSize, intPtr);
               Marshal.FreeHGlobal(intPtr);
            }
         }
         return err;
      }
      //string
      public static ErrorCode SetStringData(IntPtr inRef, ContainerID inId, string inString)
      {
         // The container's current size fixes the string's byte length. StringToBytes pads the
         // ASCII text with zeros up to dataSize, or returns EDS_ERR_SIZE when the text has more
         // characters than that.
         ErrorCode err;
         EdsDataType dataType;
         err = NIFParseWrap.EdsCfpGetContainerDataType(inRef, inId, out dataType);
         if (err == ErrorCode.EDS_ERR_OK)
         {
            if (dataType != EdsDataType.StringContainer)
               err = ErrorCode.EDS_ERR_TYPE_MISMATCH;
         }
         if (err == ErrorCode.EDS_ERR_OK)
         {
            uint dataSize;
            err = NIFParseWrap.EdsCfpGetContainerDataSize(inRef, inId, out dataSize);
            byte[] inBytes = null;
            if (err == ErrorCode.EDS_ERR_OK)
            {
               // For example, "AB" written to a 4-byte container becomes {0x41, 0x42, 0, 0}.
               err = NIFParseUtil.StringToBytes(inString, (int)dataSize, out inBytes);
            }
            if (err == ErrorCode.EDS_ERR_OK)
            {
               if (dataSize != inBytes.Length)
                  err = ErrorCode.EDS_ERR_SIZE;
               // Uses the same unmanaged copy as SetByteData, freed once the native call returns.
               IntPtr intPtr = Marshal.AllocHGlobal(inBytes.Length);
               Marshal.Copy(inBytes, 0, intPtr, inBytes.Length);
               err = NIFParseWrap.EdsCfpSetContainerData(inRef, inId, dataType, dataSize, intPtr);
               Marshal.FreeHGlobal(intPtr);
            }
         }
         return err;
      }
      //getErrorString
      public static string ErrorDetailToString(ErrorCode error)
      {
         // Masking with EDS_ERR_CODE_ drops the domain flag bits, so only the detail code is
         // matched. A code outside the listed cases falls back to the enum's own ToString text,
         // which is a number when no member matches.
         ErrorCode detail = error & ErrorCode.EDS_ERR_CODE_;
         string typeName = detail.ToString();
         switch (detail)
         {
            case ErrorCode.EDS_ERR_OK:
               typeName = "OK";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH:
               typeName = "TYPE_MISMATCH";
               break;
            case ErrorCode.EDS_ERR_SIZE:
               typeName = "SIZE";
               break;
            case ErrorCode.EDS_ERR_EMPTY:
               typeName = "EMPTY";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_1:
               typeName = "TYPE_MISMATCH_1";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_2:
               typeName = "TYPE_MISMATCH_2";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_3:
               typeName = "TYPE_MISMATCH_3";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_4:
               typeName = "TYPE_MISMATCH_4";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_5:
               typeName = "TYPE_MISMATCH_5";
               break;
            case ErrorCode.EDS_ERR_TYPE_MISMATCH_6:
               typeName = "TYPE_MISMATCH_6";
               break;
            case ErrorCode.EDS_ERR_ALREADY_INITIALIZED:
               typeName = "ALREADY_INITIALIZED";
               break;
            case ErrorCode.EDS_ERR_OBJECT_NOT_FOUND:
               typeName = "OBJECT_NOT_FOUND";
               break;
            // The last three cases keep the EDS_ERR_ prefix in their text while the earlier ones
            // drop it; code that compares these strings must match them exactly.
            case ErrorCode.EDS_ERR_INVALID_PARAMETER:
               typeName = "EDS_ERR_INVALID_PARAMETER";
               break;
            case ErrorCode.EDS_ERR_NOT_SUPPORTED:
               typeName = "EDS_ERR_NOT_SUPPORTED";
               break;
            case ErrorCode.EDS_ERR_NOT_INITIALIZED:
               typeName = "EDS_ERR_NOT_INITIALIZED";
               break;
         }
         return typeName;
      }
      public static string ErrorDomainToString(ErrorCode error) 
      {
         // Each domain flag is tested on its own, so several can be reported at once. Matches are
         // joined in the order tested; for example, the ReadBytes and Deserialize bits give
         // "ReadBytes / Deserialize". With no domain bit set, the result is an empty string.
         List<string> foundErrors = new List<string>();
         if ((error & ErrorCode.EDS_ERR_DOMAIN_ReadUInt32) != 0) {
            foundErrors.Add("ReadUInt32");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_ReadUInt64) != 0) {
            foundErrors.Add("ReadUInt64");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_ReadBytes) != 0) {
            foundErrors.Add("ReadBytes");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_Deserialize) != 0) {
            foundErrors.Add("Deserialize");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_HEAD) != 0) {
            foundErrors.Add("CEdsContainer_HEAD");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_DATA) != 0) {
            foundErrors.Add("CEdsContainer_DATA");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_NWST) != 0) {
            foundErrors.Add("CEdsContainer_NWST");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_WSET) != 0) {
            foundErrors.Add("CEdsContainer_WSET");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_NSET) != 0) {
            foundErrors.Add("CEdsContainer_NSET");
         }
         if ((error & ErrorCode.EDS_ERR_DOMAIN_CEdsContainer_ACTS) != 0) {
            foundErrors.Add("CEdsContainer_ACTS");
         }
         StringBuilder sb = new StringBuilder();
         foreach (string e in foundErrors) {
            // Adds the separator only between entries, never before the first or after the last.
            if (sb.Length > 0) sb.Append(" / ");
            sb.Append(e);
         }
         return sb.ToString();
      }
      public static string ErrorToString(ErrorCode error)
      {
         // Only non-OK codes get the " :: " domain suffix. OK prints as just "OK", and a size
         // error flagged in the ReadUInt32 domain prints as "SIZE :: ReadUInt32".
         string domain = "";
         if (error != ErrorCode.EDS_ERR_OK) {
            // Add domain string
            domain = " :: " + ErrorDomainToString(error);
         }
         return ErrorDetailToString(error) + domain;
      }
      public static ErrorCode ByteToString(byte[] inBytes, int inSize, out string outString)
      {
         // err starts as the bare EDS_ERR_CODE_ mask and becomes OK only once decoding finishes.
         // Any exception, such as one from a null array, therefore returns that value along with a
         // null string.
         ErrorCode err = ErrorCode.EDS_ERR_CODE_;
         try
         {
            int count = 0;
            // Counts bytes up to, but not including, the first zero byte, and also stops once
            // inSize bytes are counted. For example, {0x41, 0x42, 0, 0x43} with inSize 4 gives
            // count 2 and "AB".
            foreach (byte b in inBytes)
            {
               if (b == 0)
               {
                  break;
               }
               count++;
               if (inSize == count)
               {
                  break;
               }
            }
            outString = Encoding.ASCII.GetString(inBytes, 0, count);
            err = ErrorCode.EDS_ERR_OK;
         } catch (Exception) {
            outString = null;
         }
         return err;
      }
      public static ErrorCode StringToBytes(string inString, int inSize, out byte[] outBytes)
      {
         ErrorCode err = ErrorCode.EDS_ERR_OK;
         // Compares the character count with inSize. ASCII encoding writes one byte per character
         // and replaces non-ASCII characters with '?', so this check bounds the encoded length.
         if (inString.Length > inSize)
         {
            outBytes = null;
            err = ErrorCode.EDS_ERR_SIZE;
         }
         else
         {
            // In this branch the output is exactly inSize bytes. The loop writes zeros into every
            // byte after the encoded text, so "AB" with inSize 4 yields {0x41, 0x42, 0, 0}.
            outBytes = new byte[inSize];
            int written = Encoding.ASCII.GetBytes(inString, 0, inString.Length, outBytes, 0);
            if (written > inSize)
            {
               err = ErrorCode.EDS_ERR_SIZE;
            }
            else
            {
               for (int i = written; i < inSize; ++i)
               {
                  outBytes[i] = 0;
               }
            }
         }
         return err;
      }
      public static ErrorCode ByteToMacAddress(byte[] inBytes, out string outString)
      {
         ErrorCode err = ErrorCode.EDS_ERR_OK;
         // BitConverter.ToString formats the first six bytes as uppercase hex pairs joined by '-',
         // so bytes past the sixth are ignored. Only a null array is rejected here.
         if (inBytes != null)
         {
            //{ 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }->"FF-FF-FF-FF-FF-FF"
            outString = BitConverter.ToString(inBytes, 0, 6);
         }
         else
         {
            err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
            outString = null;
         }

         return err;
      }
      public static ErrorCode MacAddressToBytes(string inString, out byte[] outBytes)
      {
         ErrorCode err = ErrorCode.EDS_ERR_OK;
         // Splits on '-' and parses each part as hex. Parsing stops after six parts, so extra
         // parts are ignored and fewer than six leave the remaining bytes zero. Any part that is
         // not a hex byte, such as an empty part or one above FF, ends the loop with
         // EDS_ERR_INVALID_PARAMETER and a null array.
         char[] separator = { '-' };
         if (inString != null)
         {
            outBytes = new byte[6];
            int count = 0;
            //"FF-FF-FF-FF-FF-FF"->{ 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }
            foreach (string word in inString.Split(separator))
            {
               if (count == 6) break;
               try
               {
                  outBytes[count] = byte.Parse(word, NumberStyles.HexNumber);
               }
               catch
               {
                  err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
                  outBytes = null;
                  break;
               }
               count++;
            }
         }
         else
         {
            err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
            outBytes = null;
         }

         return err;
      }
      public static string V4addressString(byte[] inByte)
      {
         string outString = null;
         int V4ArraySize = 4;
         if (inByte != null && inByte.Length == V4ArraySize)
         {
            foreach (byte b in inByte)
            {
               if(outString != null)
               {
                  outString += ".";
               }
               outString += b.ToString();
            }
         }
         else
         {
            outString = "invalid";
         }

         return outString;
      }
      public static ErrorCode V4addressStringToBytes(string inString, out byte[] outBytes)
      {
         ErrorCode err = ErrorCode.EDS_ERR_OK;
         char[] separator = { '.' };
         int V4ArraySize = 4;
         // Parses dot-separated decimal parts into four bytes using the current culture. Parts
         // past the fourth are ignored and missing parts stay zero. A part above 255 or one that
         // is not a number ends parsing with EDS_ERR_INVALID_PARAMETER and a null array.
         if (inString != null)
         {
            outBytes = new byte[V4ArraySize];
            int count = 0;
            //"192.168.100.10"->{ 192, 168, 100, 10 }
            foreach (string word in inString.Split(separator))
            {
               if (count == V4ArraySize) break;
               try
               {
                  outBytes[count] = byte.Parse(word, NumberStyles.Number);
               }
               catch
               {
                  err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
                  outBytes = null;
                  break;
               }
               count++;
            }
         }
         else
         {
            err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
            outBytes = null;
         }

         return err;
      }
      public static string V6addressString(byte[] inByte)
      {
         // Prints each of the 16 bytes in decimal, not hex, joined by ':'. A 16-byte array whose
         // last byte is 1 and whose other bytes are 0 gives fifteen "0:" pairs followed by "1".
         // V6addressStringToBytes reads this same form back.
         int V6ArraySize = 16;
         string outString = null;
         if (inByte != null && inByte.Length == V6ArraySize)
         {
            foreach (byte b in inByte)
            {
               if (outString != null)
               {
                  outString += ":";
               }
               outString += b.ToString();
            }
         }
         else
         {
            outString = "invalid";
         }

         return outString;
      }
      public static ErrorCode V6addressStringToBytes(string inString, out byte[] outBytes)
      {
         ErrorCode err = ErrorCode.EDS_ERR_OK;
         char[] separator = { ':' };
         int V6ArraySize = 16;
         // Acts as the inverse of V6addressString: it splits on ':' and parses up to 16 decimal
         // parts. Hex-style IPv6 text such as "fe80::1" fails at "fe80" with
         // EDS_ERR_INVALID_PARAMETER and a null array. Fewer than 16 parts leave the trailing
         // bytes zero.
         if (inString != null)
         {
            outBytes = new byte[V6ArraySize];
            int count = 0;
            foreach (string word in inString.Split(separator))
            {
               if (count == V6ArraySize) break;
               try
               {
                  outBytes[count] = byte.Parse(word, NumberStyles.Number);
               }
               catch
               {
                  err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
                  outBytes = null;
                  break;
               }
               count++;
            }
         }
         else
         {
            err = ErrorCode.EDS_ERR_INVALID_PARAMETER;
            outBytes = null;
         }

         return err;
      }
   }
}
