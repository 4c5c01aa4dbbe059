/*
 * Checks that a container tree survives being turned into bytes and read back, both through an
 * in-memory buffer and through a file on disk, and that the creation and access options on files
 * are enforced. The CreateNset and GetNset helpers build or look up the Data and Nset levels that
 * both round trips share. The last test checks the key and IV bytes the library reports, both
 * while it is initialized and after it is terminated.
 */
using System;
using System.IO;
using DotnetEdsNIFParse;
using Xunit;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;
using ContainerID = DotnetEdsNIFParse.NIFParseWrap.ContainerID;
using EdsFileCreateDisposition = DotnetEdsNIFParse.NIFParseWrap.EdsFileCreateDisposition;
using EdsAccess = DotnetEdsNIFParse.NIFParseWrap.EdsAccess;

namespace DotnetEdsNIFParse.Tests
{
    public class FileTests : NativeTest
    {
        /// <summary>
        /// Both helpers go through the base Create and Get, so a missing level fails the test at
        /// the assertion inside them.
        /// </summary>
        private static IntPtr CreateNset(IntPtr root)
        {
            return Create(Create(root, ContainerID.kEdsContainerID_Root_Data), ContainerID.kEdsContainerID_Root_Data_Nset);
        }

        private static IntPtr GetNset(IntPtr root)
        {
            return Get(Get(root, ContainerID.kEdsContainerID_Root_Data), ContainerID.kEdsContainerID_Root_Data_Nset);
        }

        [Fact]
        public void SerializeAndLoadFromBytes()
        {
            IntPtr root;
            NIFParseWrap.EdsCfpCreateEmptyRef(3, out root);
            IntPtr nset = CreateNset(root);
            IntPtr mode;
            // Mode is created with Simg as its sub ID, and the Simg days item is set on it below.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateContainerWithSubID(Create(nset, ContainerID.kEdsContainerID_Root_Data_Nset_Acts),
                ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Mode, out mode, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Spst_Simg));
            IntPtr nwst = Create(nset, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst);
            NIFParseUtil.SetUInt64Data(mode, ContainerID.kEdsDataID_Simg_days, 0xFEDCBA9876543210);
            byte[] address;
            NIFParseUtil.V4addressStringToBytes("10.0.0.7", out address);
            NIFParseUtil.SetByteData(Create(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv4), ContainerID.kEdsDataID_Ipv4_ipad, address);
            NIFParseUtil.SetStringData(Create(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset), ContainerID.kEdsDataID_Wset_ssid, "studio");

            byte[] bytes;
            // Serialize is called on the Nwst handle, yet the loaded tree below also holds the
            // head with version 3 and the Acts/Mode branch, so the bytes cover the whole tree, not
            // just that container.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.Serialize(nwst, out bytes));
            IntPtr loaded;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateRefFromUserBuffer(bytes, out loaded));
            IntPtr loadedNwst = Get(GetNset(loaded), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst);
            string ssid;
            ulong days;
            NIFParseUtil.GetStringData(Get(loadedNwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset), ContainerID.kEdsDataID_Wset_ssid, out ssid);
            Assert.Equal("studio", ssid);
            NIFParseUtil.GetByteData(Get(loadedNwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv4), ContainerID.kEdsDataID_Ipv4_ipad, out address);
            Assert.Equal("10.0.0.7", NIFParseUtil.V4addressString(address));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetUInt64Data(
                Get(Get(GetNset(loaded), ContainerID.kEdsContainerID_Root_Data_Nset_Acts), ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Mode),
                ContainerID.kEdsDataID_Simg_days, out days));
            Assert.Equal(0xFEDCBA9876543210ul, days);
            uint version;
            NIFParseUtil.GetUInt32Data(Get(loaded, ContainerID.kEdsContainerID_Root_Head), ContainerID.kEdsDataID_Head_fver, out version);
            Assert.Equal(3u, version);

            // The last read is the Wset's child count.
            ErrorCode err = NIFParseWrap.EdsCfpCreateRefFromUserBuffer(bytes.AsSpan(0, bytes.Length - 2).ToArray(), out loaded);
            // Dropping two bytes cuts that read short; the error combines SIZE with the
            // ReadUInt32, Deserialize and WSET domains, listed in that order in the text.
            Assert.Equal("SIZE :: ReadUInt32 / Deserialize / CEdsContainer_WSET", NIFParseUtil.ErrorToString(err));
            NIFParseWrap.EdsCfpRelease(root);
        }

        [Fact]
        public void SettingsFiles()
        {
            // A fresh GUID name gives each run its own file, so the first OpenExisting finds no
            // file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nif");
            IntPtr root;
            string ssid;
            // Opening a missing file for reading fails with NOT_EXIST_OBJECT, and CreateAlways
            // then makes it.
            Assert.Equal(ErrorCode.EDS_ERR_NOT_EXIST_OBJECT,
                NIFParseWrap.EdsCfpCreateRef(path, EdsFileCreateDisposition.OpenExisting, EdsAccess.Read, out root));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateRef(path, EdsFileCreateDisposition.CreateAlways, EdsAccess.ReadWrite, out root));
            NIFParseUtil.SetStringData(Create(Create(CreateNset(root), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset), ContainerID.kEdsDataID_Wset_ssid, "field");
            // ReflectProperty on the read-write root stores the tree, so it can be read back after
            // the handle is released.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpReflectProperty(root));
            NIFParseWrap.EdsCfpRelease(root);
            try
            {
                Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateRef(path, EdsFileCreateDisposition.OpenExisting, EdsAccess.Read, out root));
                NIFParseUtil.GetStringData(Get(Get(GetNset(root), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset), ContainerID.kEdsDataID_Wset_ssid, out ssid);
                Assert.Equal("field", ssid);
                // The same call on a root opened with read access returns NOT_SUPPORTED.
                Assert.Equal(ErrorCode.EDS_ERR_NOT_SUPPORTED, NIFParseWrap.EdsCfpReflectProperty(root));
                NIFParseWrap.EdsCfpRelease(root);
                // CreateNew refuses a path that already exists; only a non-OK result is asserted,
                // not a specific code.
                Assert.NotEqual(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateRef(path, EdsFileCreateDisposition.CreateNew, EdsAccess.ReadWrite, out root));
            }
            finally
            {
                // The file is removed even when an assertion inside the try fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void AESKey()
        {
            byte[] key, iv;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.GetAESKey(out key, out iv));
            for (int i = 0; i < 16; i++)
            {
                // Each key and IV byte is compared against a value computed from its index,
                // truncated to one byte by the cast.
                Assert.Equal((byte)(0x3C + 7 * i), key[i]);
                Assert.Equal((byte)(0xA5 ^ (11 * i)), iv[i]);
            }

            // After terminate the call reports NOT_INITIALIZED and both outputs are 16 zero bytes;
            // the test initializes again so the terminate in Dispose still has a matching
            // initialize.
            NIFParseWrap.EdsCfpTerminate();
            Assert.Equal(ErrorCode.EDS_ERR_NOT_INITIALIZED, NIFParseWrap.GetAESKey(out key, out iv));
            Assert.Equal(new byte[16], key);
            Assert.Equal(new byte[16], iv);
            NIFParseWrap.EdsCfpInitialize();
        }
    }
}
