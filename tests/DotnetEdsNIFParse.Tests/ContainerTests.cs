/*
 * Exercises the native container tree through the wrapper: creating and looking up nested
 * containers, indexed children, copying a container into a parent, reading container descriptors,
 * and storing and reading typed values. The class inherits NativeTest, so the library is already
 * initialized when each test starts and is terminated afterwards. Each test builds its own empty
 * in-memory tree with EdsCfpCreateEmptyRef and uses the Create and Get helpers, which assert that
 * each call returned OK.
 */
using System;
using DotnetEdsNIFParse;
using Xunit;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;
using EdsDataType = DotnetEdsNIFParse.NIFParseWrap.EdsDataType;
using ContainerID = DotnetEdsNIFParse.NIFParseWrap.ContainerID;

namespace DotnetEdsNIFParse.Tests
{
    public class ContainerTests : NativeTest
    {
        [Fact]
        public void LifecycleAndReferences()
        {
            // The base constructor already initialized the library, so a second initialize reports
            // ALREADY_INITIALIZED instead of succeeding.
            Assert.Equal(ErrorCode.EDS_ERR_ALREADY_INITIALIZED, NIFParseWrap.EdsCfpInitialize());
            IntPtr root;
            // The number passed here becomes the head's fver value, which is read back as 7 below.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateEmptyRef(7, out root));
            IntPtr head = Get(root, ContainerID.kEdsContainerID_Root_Head);
            // The root is released before the head is read, showing that a child handle stays
            // usable after its root handle is released.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpRelease(root));
            uint version;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetUInt32Data(head, ContainerID.kEdsDataID_Head_fver, out version));
            Assert.Equal(7u, version);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpRelease(head));
            // A zero handle is rejected with INVALID_PARAMETER.
            Assert.Equal(ErrorCode.EDS_ERR_INVALID_PARAMETER, NIFParseWrap.EdsCfpRetain(IntPtr.Zero));

            // After terminate, creating a tree fails with NOT_INITIALIZED; the test then
            // initializes again so the terminate in Dispose still has a matching initialize.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpTerminate());
            Assert.Equal(ErrorCode.EDS_ERR_NOT_INITIALIZED, NIFParseWrap.EdsCfpCreateEmptyRef(7, out root));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpInitialize());
        }

        [Fact]
        public void ContainerTree()
        {
            IntPtr root;
            NIFParseWrap.EdsCfpCreateEmptyRef(1, out root);
            // Each Create returns the new child, so nesting the calls builds Data, Nset and Nwst
            // one level at a time.
            IntPtr nwst = Create(Create(Create(root, ContainerID.kEdsContainerID_Root_Data), ContainerID.kEdsContainerID_Root_Data_Nset),
                ContainerID.kEdsContainerID_Root_Data_Nset_Nwst);
            IntPtr wset = Create(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset);
            NIFParseUtil.SetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, "home");
            // Looking the same path up again with Get reaches the Wset and returns the SSID that
            // was set through the created handle.
            IntPtr found = Get(Get(Get(Get(root, ContainerID.kEdsContainerID_Root_Data), ContainerID.kEdsContainerID_Root_Data_Nset),
                ContainerID.kEdsContainerID_Root_Data_Nset_Nwst), ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset);
            string ssid;
            NIFParseUtil.GetStringData(found, ContainerID.kEdsDataID_Wset_ssid, out ssid);
            Assert.Equal("home", ssid);

            // A deep container ID can be created directly on the root, and the call returns OK
            // without an explicit Acts step.
            IntPtr pcst = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Pcst);
            // Creating Pchi twice adds two children with the same ID rather than replacing the
            // first, and the indexed lookups below rely on that.
            NIFParseUtil.SetStringData(Create(pcst, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Pcst_Pchi), ContainerID.kEdsDataID_Pchi_fdnm, "first");
            NIFParseUtil.SetStringData(Create(pcst, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Pcst_Pchi), ContainerID.kEdsDataID_Pchi_fdnm, "second");
            IntPtr pchi;
            string name;
            // Indexes are zero-based in creation order: index 1 is the second Pchi, holding
            // "second", and index 2 is past the two children, so it fails with OBJECT_NOT_FOUND.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpGetContainerAtIndex(pcst, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Pcst_Pchi, 1, out pchi));
            NIFParseUtil.GetStringData(pchi, ContainerID.kEdsDataID_Pchi_fdnm, out name);
            Assert.Equal("second", name);
            Assert.Equal(ErrorCode.EDS_ERR_OBJECT_NOT_FOUND, NIFParseWrap.EdsCfpGetContainerAtIndex(pcst, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Pcst_Pchi, 2, out pchi));
            // Ipv6 was never created under this Nwst, so the lookup fails instead of creating it.
            Assert.Equal(ErrorCode.EDS_ERR_OBJECT_NOT_FOUND, NIFParseWrap.EdsCfpGetContainer(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv6, out pchi));
            // A data ID is not a container ID, so using it to create a container is rejected.
            Assert.Equal(ErrorCode.EDS_ERR_INVALID_PARAMETER, NIFParseWrap.EdsCfpCreateContainer(nwst, ContainerID.kEdsDataID_Wset_ssid, out pchi));

            // The copy keeps the value it had when set, and replaces the first Wset.
            IntPtr other = Create(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset);
            NIFParseUtil.SetStringData(other, ContainerID.kEdsDataID_Wset_ssid, "copied");
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpSetContainer(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset, other));
            NIFParseUtil.SetStringData(other, ContainerID.kEdsDataID_Wset_ssid, "changed");
            // Get looks the Wset up again through nwst, so it reads what SetContainer stored
            // rather than going through the other handle.
            NIFParseUtil.GetStringData(Get(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset), ContainerID.kEdsDataID_Wset_ssid, out ssid);
            Assert.Equal("copied", ssid);
            NIFParseWrap.EdsCfpRelease(root);
        }

        [Fact]
        public void ContainerDescriptors()
        {
            IntPtr root;
            NIFParseWrap.EdsCfpCreateEmptyRef(1, out root);
            // Ipv4 is created directly on the root and reports seven descriptors, although no
            // value has been set in it.
            IntPtr ipv4 = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv4);
            int count;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpGetContainerDescCount(ipv4, out count));
            Assert.Equal(7, count);
            NIFParseWrap.EdsContainerDesc[] descs;
            // The count from the call above sizes the array: the first entry is ipat, a 4-byte
            // UInt32, the second is ipad, a byte array, and the seventh is dnss.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.GetContainerDesc(ipv4, count, out descs));
            Assert.Equal(ContainerID.kEdsDataID_Ipv4_ipat, descs[0].id);
            Assert.Equal(EdsDataType.UInt32Container, descs[0].type);
            Assert.Equal(4u, descs[0].size);
            Assert.Equal(ContainerID.kEdsDataID_Ipv4_ipad, descs[1].id);
            Assert.Equal(EdsDataType.BytesContainer, descs[1].type);
            Assert.Equal(ContainerID.kEdsDataID_Ipv4_dnss, descs[6].id);

            // Root descriptors list child containers: entry 1 is the Ipv4 container with type
            // MainContainer, and its size of 7 matches the Ipv4 descriptor count read above.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.GetContainerDesc(root, 2, out descs));
            Assert.Equal(ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv4, descs[1].id);
            Assert.Equal(EdsDataType.MainContainer, descs[1].type);
            Assert.Equal(7u, descs[1].size);
            // A count of 2 succeeds on the root while a count of 1 fails with SIZE, so the call
            // does not return a partial list.
            Assert.Equal(ErrorCode.EDS_ERR_SIZE, NIFParseWrap.GetContainerDesc(root, 1, out descs));
            NIFParseWrap.EdsCfpRelease(root);
        }

        [Fact]
        public void TypedValuesRoundTrip()
        {
            IntPtr root;
            NIFParseWrap.EdsCfpCreateEmptyRef(1, out root);
            // Each typed setter below is paired with its getter on the same container and data ID.
            IntPtr nwst = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst);
            IntPtr simg = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Acts_Spst_Simg);
            IntPtr ipv6 = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv6);
            byte[] address = new byte[16];
            // Setting both the first and the last of the 16 bytes checks that the whole IPv6
            // address is stored, not just a prefix.
            address[0] = 254;
            address[15] = 1;

            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.SetBoolData(nwst, ContainerID.kEdsDataID_Nwst_v6us, true));
            // 0xFFFFFFF0 sets the high bits of the 32-bit value, and every byte of
            // 0x123456789ABCDEF0 is nonzero and distinct, so a truncated or reordered round trip
            // would not compare equal.
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.SetUInt32Data(nwst, ContainerID.kEdsDataID_Nwst_nmtd, 0xFFFFFFF0));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.SetUInt64Data(simg, ContainerID.kEdsDataID_Simg_days, 0x123456789ABCDEF0));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.SetByteData(ipv6, ContainerID.kEdsDataID_Ipv6_v6ad, address));
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.SetStringData(nwst, ContainerID.kEdsDataID_Nwst_nmme, "office"));

            bool flag;
            uint word;
            ulong days;
            byte[] bytes;
            string text;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetBoolData(nwst, ContainerID.kEdsDataID_Nwst_v6us, out flag));
            Assert.True(flag);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetUInt32Data(nwst, ContainerID.kEdsDataID_Nwst_nmtd, out word));
            Assert.Equal(0xFFFFFFF0, word);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetUInt64Data(simg, ContainerID.kEdsDataID_Simg_days, out days));
            Assert.Equal(0x123456789ABCDEF0ul, days);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetByteData(ipv6, ContainerID.kEdsDataID_Ipv6_v6ad, out bytes));
            // Assert.Equal compares the arrays element by element, so the read bytes must match
            // all 16 written ones.
            Assert.Equal(address, bytes);
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseUtil.GetStringData(nwst, ContainerID.kEdsDataID_Nwst_nmme, out text));
            Assert.Equal("office", text);
            NIFParseWrap.EdsCfpRelease(root);
        }

        [Fact]
        public void TypedValueErrors()
        {
            IntPtr root;
            NIFParseWrap.EdsCfpCreateEmptyRef(1, out root);
            IntPtr wset = Create(root, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset);
            NIFParseUtil.SetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, "home");

            uint word;
            string text;
            // The SSID item holds a string, so reading it as UInt32 fails with TYPE_MISMATCH.
            Assert.Equal(ErrorCode.EDS_ERR_TYPE_MISMATCH, NIFParseUtil.GetUInt32Data(wset, ContainerID.kEdsDataID_Wset_ssid, out word));
            // A 33-character SSID is rejected with SIZE, and the read below shows that the failed
            // set left "home" in place.
            Assert.Equal(ErrorCode.EDS_ERR_SIZE, NIFParseUtil.SetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, new string('x', 33)));
            NIFParseUtil.GetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, out text);
            Assert.Equal("home", text);
            // ipat is not present in the Wset container, so the lookup reports OBJECT_NOT_FOUND
            // rather than a type error.
            Assert.Equal(ErrorCode.EDS_ERR_OBJECT_NOT_FOUND, NIFParseUtil.GetUInt32Data(wset, ContainerID.kEdsDataID_Ipv4_ipat, out word));
            NIFParseWrap.EdsCfpRelease(root);
        }
    }
}
