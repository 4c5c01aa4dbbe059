/*
 * Declares the managed side of the native library EdsNIFParse.dll. It holds enums whose numbers
 * must match the native side, a sequential struct for container descriptors, P/Invoke entry points
 * and helper overloads that marshal managed data. The raw imports exchange IntPtr refs. The IntPtr
 * values returned through out parameters by the create and get-container imports are what the
 * other calls take as inRef. Each helper allocates an HGlobal block, copies managed bytes or
 * integers into or out of it around one native call, and frees it before returning the native
 * ErrorCode. Nothing is kept on the managed side apart from the constant library name and the
 * static ContainerVersionTest field.
 */
using System;
using System.Runtime.InteropServices;

namespace DotnetEdsNIFParse
{
    /// <summary>
    /// Every member shown is a nested type, a constant, a static field or a static method, so the
    /// class is used by name and never needs an instance.
    /// </summary>
    public class NIFParseWrap
    {
        #region DSLR_Connection_Network_1_9_1
        #region Enum
        #region enum EdsContainerID
        /// <summary>
        /// Only kEdsContainerID_Uknown has an explicit value, so each later member is the previous
        /// value plus one. The numbering is positional: kEdsContainerID_Root_Head is 1 and
        /// kEdsContainerID_Root_Data_Nset_Acts_Isst_Isif is 25. Inserting, removing or reordering a
        /// member shifts every later value and breaks agreement with the numbers passed to the
        /// native library as inId. The underlying type is int, four bytes, which the layout of
        /// EdsContainerDesc relies on.
        /// </summary>
        public enum ContainerID
        {
            kEdsContainerID_Uknown = 0,

            kEdsContainerID_Root_Head,
            kEdsContainerID_Root_Data,
            kEdsContainerID_Root_Data_Nset,
            kEdsContainerID_Root_Data_Nset_Nwst,
            kEdsContainerID_Root_Data_Nset_Nwst_Wset,
            kEdsContainerID_Root_Data_Nset_Nwst_Wset_Wnab,
            kEdsContainerID_Root_Data_Nset_Nwst_Ipv4,
            kEdsContainerID_Root_Data_Nset_Nwst_Ipv6,
            kEdsContainerID_Root_Data_Nset_Acts,
            kEdsContainerID_Root_Data_Nset_Acts_Mode,
            kEdsContainerID_Root_Data_Nset_Acts_Ftst,
            kEdsContainerID_Root_Data_Nset_Acts_Ftst_Ftfs,
            kEdsContainerID_Root_Data_Nset_Acts_Ftst_Fsfs,
            kEdsContainerID_Root_Data_Nset_Acts_Ftst_Sffs,
            kEdsContainerID_Root_Data_Nset_Acts_Pcst,
            kEdsContainerID_Root_Data_Nset_Acts_Pcst_Pchi,
            kEdsContainerID_Root_Data_Nset_Acts_Spst,
            kEdsContainerID_Root_Data_Nset_Acts_Spst_Smhi,
            kEdsContainerID_Root_Data_Nset_Acts_Spst_Simg,
            kEdsContainerID_Root_Data_Nset_Acts_Prst,
            kEdsContainerID_Root_Data_Nset_Acts_Prst_Prhi,
            kEdsContainerID_Root_Data_Nset_Acts_Past,
            kEdsContainerID_Root_Data_Nset_Acts_Past_Pahi,
            kEdsContainerID_Root_Data_Nset_Acts_Isst,
            kEdsContainerID_Root_Data_Nset_Acts_Isst_Isif,

            /// <summary>
            /// The data IDs continue the same count, so kEdsDataID_Head_fver is 26; the blank lines
            /// between groups add nothing to the numbering.
            /// </summary>
            kEdsDataID_Head_fver,
            kEdsDataID_Head_ofcn,
            kEdsDataID_Head_ofcy,
            kEdsDataID_Head_mdid,
            kEdsDataID_Head_chsm,


            kEdsDataID_Nset_snme,
            kEdsDataID_Nset_smtd,
            kEdsDataID_Nset_nwnm,
            kEdsDataID_Nset_acnm,

            kEdsDataID_Nset_dbga,


            kEdsDataID_Nwst_nmme,
            kEdsDataID_Nwst_nmtd,
            kEdsDataID_Nwst_v6us,

            kEdsDataID_Wset_ctyp,
            kEdsDataID_Wset_ssid,
            kEdsDataID_Wset_nwch,
            kEdsDataID_Wset_wnau,

            kEdsDataID_Wnab_crtp,
            kEdsDataID_Wnab_ewki,
            kEdsDataID_Wnab_ekct,
            kEdsDataID_Wnab_ekey,

            kEdsDataID_Ipv4_ipat,
            kEdsDataID_Ipv4_ipad,
            kEdsDataID_Ipv4_sbnm,
            kEdsDataID_Ipv4_gwad,
            kEdsDataID_Ipv4_pdns,
            kEdsDataID_Ipv4_sdns,
            kEdsDataID_Ipv4_dnss,

            kEdsDataID_Ipv6_ivss,
            kEdsDataID_Ipv6_ivd6,
            kEdsDataID_Ipv6_ivms,
            kEdsDataID_Ipv6_v6ad,
            kEdsDataID_Ipv6_v6pf,
            kEdsDataID_Ipv6_v6gw,
            kEdsDataID_Ipv6_v6pd,
            kEdsDataID_Ipv6_v6sd,
            kEdsDataID_Ipv6_6dss,
            kEdsDataID_Ipv6_dbga,
            kEdsDataID_Ipv6_dbgb,
            kEdsDataID_Ipv6_dbgc,

            kEdsDataID_Acts_anme,
            kEdsDataID_Acts_mode,

            kEdsDataID_Ftst_ftpm,

            kEdsDataID_Ftfs_ftad,
            kEdsDataID_Ftfs_ftsn,
            kEdsDataID_Ftfs_ftun,
            kEdsDataID_Ftfs_ftup,
            kEdsDataID_Ftfs_ftfp,
            kEdsDataID_Ftfs_fpop,
            kEdsDataID_Ftfs_fttm,
            kEdsDataID_Ftfs_ftop,
            kEdsDataID_Ftfs_ftsp,
            kEdsDataID_Ftfs_fpss,
            kEdsDataID_Ftfs_fpsa,
            kEdsDataID_Ftfs_fpsn,
            kEdsDataID_Ftfs_fpsp,

            kEdsDataID_Fsfs_fsts,
            kEdsDataID_Fsfs_fsdc,

            kEdsDataID_Sffs_sfvr,
            kEdsDataID_Sffs_sfun,
            kEdsDataID_Sffs_sfpw,

            kEdsDataID_Pchi_uuid,
            kEdsDataID_Pchi_fdnm,
            kEdsDataID_Pchi_dmad,

            kEdsDataID_Smhi_suid,
            kEdsDataID_Smhi_sfnm,
            kEdsDataID_Smhi_sdma,

            kEdsDataID_Simg_swim,
            kEdsDataID_Simg_days,
            kEdsDataID_Simg_rtng,
            kEdsDataID_Simg_hsim,
            kEdsDataID_Simg_heim,

            kEdsDataID_Prhi_puid,
            kEdsDataID_Prhi_pfnm,
            kEdsDataID_Prhi_pdma,

            kEdsDataID_Pahi_auid,
            kEdsDataID_Pahi_afnm,
            kEdsDataID_Pahi_adma,

            kEdsDataID_Isif_fmat,
            kEdsDataID_Isif_btrt,
            kEdsDataID_Isif_rslt,
            kEdsDataID_Isif_achn,
            kEdsDataID_Isif_ispr,
            kEdsDataID_Isif_dipa,
            kEdsDataID_Isif_dpno,
            kEdsDataID_Isif_fecp,
            kEdsDataID_Isif_fitv,
        };
        #endregion

        #region enum EdsDataType
        /// <summary>
        /// Data Type of Property
        /// </summary>
        public enum EdsDataType : uint
        {
            /// <summary>
            /// Values here are explicit, so declaration order does not matter (UInt8 = 6 is listed
            /// before Int16 = 4), and 5 is never assigned. The uint base keeps the field four bytes
            /// inside EdsContainerDesc. The helper overloads below use only BytesContainer,
            /// UInt32Container and UInt64Container.
            /// </summary>
            Unknown = 0,

            /// <summary>
            //// Bool type
            //// </summary>
            Bool = 1,

            /// <summary>
            //// String type
            //// </summary>
            String = 2,

            /// <summary>
            //// signed char type
            //// </summary>
            Int8 = 3,

            /// <summary>
            //// unsignd char type
            //// </summary>
            UInt8 = 6,

            /// <summary>
            //// signed short type
            //// </summary>
            Int16 = 4,

            /// <summary>
            //// unsigned short type
            //// </summary>
            UInt16 = 7,

            /// <summary>
            //// int type
            //// </summary>
            Int32 = 8,

            /// <summary>
            //// unsigded int type
            //// </summary>
            UInt32 = 9,

            /// <summary>
            //// signed long long type
            //// </summary>
            Int64 = 10,

            /// <summary>
            //// unsigned long long type
            //// </summary>
            UInt64 = 11,

            /// <summary>
            //// float type
            //// </summary>
            Float = 12,

            /// <summary>
            //// double type
            //// </summary>
            Double = 13,

            /// <summary>
            //// byte array data
            //// </summary>
            ByteBlock = 14,


            /// <summary>
            //// rational
            //// </summary>
            Rational = 20,

            /// <summary>
            //// point type (x,y)
            //// </summary>
            Point = 21,

            /// <summary>
            //// rectangle type (width, height)
            //// </summary>
            Rect = 22,

            /// <summary>
            //// time data
            //// </summary>
            Time = 23,



            /// <summary>
            //// Bool array type
            //// </summary>
            Bool_Array = 30,

            /// <summary>
            //// signed char array type
            //// </summary>
            Int8_Array = 31,

            /// <summary>
            //// signed short array type
            //// </summary>
            Int16_Array = 32,

            /// <summary>
            //// signed int array type
            //// </summary>
            Int32_Array = 33,

            /// <summary>
            //// unsigned char array type
            //// </summary>
            UInt8_Array = 34,

            /// <summary>
            //// unsigned short array type
            //// </summary>
            UInt16_Array = 35,

            /// <summary>
            //// unsigned int array type
            //// </summary>
            UInt32_Array = 36,

            /// <summary>
            //// rational array type
            //// </summary>
            Rational_Array = 37,


            /// <summary>
            //// AF information
            //// </summary>
            FocusInfo = 101,

            /// <summary>
            //// Picture Style Description
            //// </summary>
            PictureStyleDesc = 102,


            /// <summary>
            //// Container
            /// </summary>
            MainContainer = 103,

            /// <summary>
            //// Container array
            /// </summary>
            MainContainer_Array = 104,

            /// <summary>
            //// Container with Bool type
            /// </summary>
            BoolContainer = 105,

            /// <summary>
            //// Container with String type
            /// </summary>
            StringContainer = 106,

            /// <summary>
            //// Container with Byte type
            /// </summary>
            BytesContainer = 107,

            /// <summary>
            //// Container with unsigned int type
            /// </summary>
            UInt32Container = 108,

            /// <summary>
            //// Container with unsigned long long type
            /// </summary>
            UInt64Container = 109
        };
        #endregion
        #endregion

        #region Struct
        #region struct EdsContainerDesc
        /// <summary>
        /// Sequential layout keeps the fields in declaration order: id at offset 0, size at 4 and
        /// type at 8. Marshal.SizeOf therefore gives 12 bytes, the stride GetContainerDesc uses to
        /// walk the unmanaged block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EdsContainerDesc
        {
            public ContainerID id;
            public uint size;
            public EdsDataType type;
        }
        #endregion
        #endregion

        #endregion
        #region vExperiment_EdsCfp_1_1_0

        /// <summary>
        /// DllImport resolves this name when an import is first called, not when the class loads,
        /// so a missing library shows up as a DllNotFoundException at that first call.
        /// </summary>
        private const string IMPORT_LIB = "EdsNIFParse.dll";

        public static uint ContainerVersionTest = 9999;

        #region Enum
        #region enum EdsError
        /// <summary>
        /// Error enumerations
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// Serialize, GetContainerDesc and GetAESKey fill their outputs only when ret equals
            /// this value. The three EdsCfpGetContainerData overloads read their buffer back
            /// whatever ret is.
            /// </summary>
            EDS_ERR_OK = 0x00000000,
            EDS_ERR_TYPE_MISMATCH = 0x0000FF01,
            EDS_ERR_SIZE = 0x0000FF02,
            EDS_ERR_EMPTY = 0x0000FF03,
            EDS_ERR_TYPE_MISMATCH_1 = 0x0000FF04,
            EDS_ERR_TYPE_MISMATCH_2 = 0x0000FF05,
            EDS_ERR_TYPE_MISMATCH_3 = 0x0000FF06,
            EDS_ERR_TYPE_MISMATCH_4 = 0x0000FF07,
            EDS_ERR_TYPE_MISMATCH_5 = 0x0000FF08,
            EDS_ERR_TYPE_MISMATCH_6 = 0x0000FF09,
            EDS_ERR_ALREADY_INITIALIZED = 0x0000FF0A,
            EDS_ERR_OBJECT_NOT_FOUND = 0x0000FF0B,
            EDS_ERR_NOT_EXIST_OBJECT = 0x0000FF0C,
            EDS_ERR_NOT_INITIALIZED = 0x0000FF0D,
            /// <summary>
            /// These two use small values instead of the 0xFFxx block, yet still fall under the
            /// EDS_ERR_CODE_ mask.
            /// </summary>
            EDS_ERR_NOT_SUPPORTED = 0x00000007,
            EDS_ERR_INVALID_PARAMETER = 0x00000060,


            /// <summary>
            /// Covers the low 16 bits, where every code value above sits. GetContainerDesc uses it
            /// as a starting value that the native call always overwrites.
            /// </summary>
            EDS_ERR_CODE_ = 0x0000FFFF,


            /// <summary>
            /// Each domain value is a single bit from 0x00010000 up to 0x10000000, above the code
            /// mask, so a value that ORs a domain with a code can be split. For 0x0002FF02, masking
            /// with EDS_ERR_CODE_ leaves 0xFF02 (EDS_ERR_SIZE), and the remaining bit is
            /// EDS_ERR_DOMAIN_ReadUInt32. The enum is not marked Flags, so such a combined value
            /// has no name of its own; compare it after masking.
            /// </summary>
            EDS_ERR_DOMAIN_ = 0x00010000,
            EDS_ERR_DOMAIN_ReadUInt32 = 0x00020000,
            EDS_ERR_DOMAIN_ReadUInt64 = 0x00040000,
            EDS_ERR_DOMAIN_ReadBytes = 0x00080000,
            EDS_ERR_DOMAIN_Deserialize = 0x00100000,
            EDS_ERR_DOMAIN_CEdsContainer_HEAD = 0x00200000,
            EDS_ERR_DOMAIN_CEdsContainer_DATA = 0x00400000,
            EDS_ERR_DOMAIN_CEdsContainer_NWST = 0x00800000,
            EDS_ERR_DOMAIN_CEdsContainer_WSET = 0x01000000,
            EDS_ERR_DOMAIN_CEdsContainer_NSET = 0x02000000,
            EDS_ERR_DOMAIN_CEdsContainer_ACTS = 0x04000000,
            EDS_ERR_DOMAIN_CEdsContainer = 0x08000000,
            EDS_ERR_DOMAIN_CEdsParse = 0x10000000,
        };
        #endregion
        #region enum EdsFileCreateDispositions
        /// <summary>
        /// Numbered 0 to 4 in declaration order and passed to EdsCfpCreateRef as a uint.
        /// </summary>
        public enum EdsFileCreateDisposition : uint
        {
            CreateNew = 0,
            CreateAlways = 1,
            OpenExisting = 2,
            OpenAlways = 3,
            TruncateExsisting = 4,
        };
        #endregion
        #region enum EdsAccess
        public enum EdsAccess : uint
        {
            Read = 0x00000000,
            Write = 0x00000001,
            ReadWrite = 0x00000002,
            Error = 0xFFFFFFFF,
        };
        #endregion
        #endregion

        #region EDSDK API Extended

        #region EDSDK API - Global Functions
        /// <summary>
        /// Increments the reference counter of the specified reference.
        /// </summary>
        /// <param name="inRef">Desired reference</param>
        /// <returns>If this function succeeds, it returns EDS_ERR_OK.</returns>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpRetain(IntPtr inRef);

        /// <summary>
        /// Takes the same kind of IntPtr ref as EdsCfpRetain. None of the helpers in this class
        /// retain or release the refs they are handed, so keeping the counts balanced is left to
        /// the caller.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpRelease(IntPtr inRef);

        /// <summary>
        /// ErrorCode defines EDS_ERR_ALREADY_INITIALIZED and EDS_ERR_NOT_INITIALIZED, so the
        /// results of this call and of EdsCfpTerminate are worth checking rather than ignoring.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpInitialize();

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpTerminate();
        #endregion

        #region EDSDK API - Source Creation Functions
        /// <summary>
        /// No CharSet is given, so inFileName is marshalled with the default ANSI setting. The
        /// IntPtr returned through outRef is the kind of value later calls take as inRef.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpCreateRef(string inFileName, EdsFileCreateDisposition inCreateDisposition, EdsAccess inDesiredAccess, out IntPtr outRef);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpCreateEmptyRef(int version, out IntPtr outRef);

        /// <summary>
        /// Raw form taking an unmanaged pointer and its length; the byte[] overload below builds
        /// both from a managed array.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpCreateRefFromUserBuffer(IntPtr inUserBuffer, UInt32 inBufferSize, out IntPtr outParse);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpReflectProperty(IntPtr inRef);
        #endregion

        #region EDSDK API - CFP Functions

        /// <summary>
        /// outRef here is a caller-allocated buffer of inSize bytes, not a ref. Serialize sizes it
        /// with EdsCfpGetSerializeSize first.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpSerialize(IntPtr inRef, IntPtr outRef, Int32 inSize);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetSerializeSize(IntPtr inRef, out Int32 outSize);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpCreateContainer(IntPtr inRef, ContainerID inId, out IntPtr outRef);

        /// <summary>
        /// Unlike the other imports, the out parameter comes before the extra subID argument, so
        /// arguments must follow this declaration's order exactly.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpCreateContainerWithSubID(IntPtr inRef, ContainerID inId, out IntPtr outRef, ContainerID subID);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainer(IntPtr inRef, ContainerID inId, out IntPtr outRef);

        /// <summary>
        /// Reports a count through outNum as Int32, the same type GetContainerDesc takes for
        /// inNums.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerDescCount(IntPtr inRef, out Int32 outNum);

        /// <summary>
        /// inSize is a byte count, not an entry count; GetContainerDesc passes the entry count
        /// times the struct size.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerDesc(IntPtr inRef, UInt32 inSize, IntPtr outRef);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerAtIndex(IntPtr inRef, ContainerID inId, Int32 inIndex, out IntPtr outRef);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpSetContainer(IntPtr inRef, ContainerID inId, IntPtr inSetRef);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpSetContainerAtIndex(IntPtr inRef, ContainerID inId, Int32 inIndex, IntPtr inSetRef);

        /// <summary>
        /// Raw accessor behind the three managed overloads below, each of which passes a fixed
        /// inType and a buffer of inSize bytes it allocated itself. Calls with five arguments bind
        /// here, because the managed overloads take three.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerData(IntPtr inRef, ContainerID inId, EdsDataType inType, UInt32 inSize, IntPtr outData);

        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerDataType(IntPtr inRef, ContainerID inId, out EdsDataType outType);

        /// <summary>
        /// The reported UInt32 size is one way to size the array handed to the byte[] overload of
        /// EdsCfpGetContainerData.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetContainerDataSize(IntPtr inRef, ContainerID inId, out UInt32 outSize);

        /// <summary>
        /// Raw writer behind the UInt32 and UInt64 overloads, which pass UInt32Container or
        /// UInt64Container with a 4- or 8-byte block.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpSetContainerData(IntPtr inRef, ContainerID inId, EdsDataType inType, UInt32 inSize, IntPtr inData);

        /// <summary>
        /// No lengths are passed; GetAESKey hands in two 16-byte blocks.
        /// </summary>
        [DllImport(IMPORT_LIB)]
        public static extern ErrorCode EdsCfpGetAESKey(IntPtr outKey, IntPtr outIv);
        #endregion
        #endregion

        #region Public function

        /// <summary>
        /// Copies the managed array into a fresh HGlobal block, hands the pointer and length to the
        /// raw import, then frees the block, so the unmanaged copy exists only for the duration of
        /// the native call. A null inBytes throws at Length before anything is allocated. An empty
        /// array allocates zero bytes and passes a size of 0.
        /// </summary>
        public static ErrorCode EdsCfpCreateRefFromUserBuffer(byte[] inBytes, out IntPtr outParse)
        {
            ErrorCode ret;
            int bytes = inBytes.Length;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            System.Runtime.InteropServices.Marshal.Copy(inBytes, 0, iptr, bytes);
            // Binds to the extern overload because the first argument is an IntPtr, not a byte[].
            ret = EdsCfpCreateRefFromUserBuffer(iptr, (uint)bytes, out outParse);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);

        }

        /// <summary>
        /// Makes two native calls in order: the size query fixes the buffer length, then
        /// EdsCfpSerialize fills the buffer. Only on success is it copied into a managed array of
        /// exactly inSize bytes. outBytes stays null when either call fails, so a null check also
        /// reveals failure. For a reported size of 40, 40 bytes are allocated, filled, copied and
        /// freed.
        /// </summary>
        public static ErrorCode Serialize(IntPtr inRef, out byte[] outBytes)
        {
            // Set first so the out parameter has a value on the early failure path, where the size
            // query did not succeed.
            outBytes = null;
            ErrorCode ret;
            IntPtr userBufferP;
            Int32 inSize;
            ret = EdsCfpGetSerializeSize(inRef, out inSize);
            if (ret == ErrorCode.EDS_ERR_OK)
            {
                // Allocated only after a successful size query, and freed further down whether or
                // not serialization succeeded.
                userBufferP = System.Runtime.InteropServices.Marshal.AllocHGlobal(inSize);
                ret = EdsCfpSerialize(inRef, userBufferP, inSize);
                if (ret == ErrorCode.EDS_ERR_OK)
                {
                    outBytes = new byte[inSize];
                    System.Runtime.InteropServices.Marshal.Copy(userBufferP, outBytes, 0, inSize);
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(userBufferP);
            }
            return (ret);
        }

        /// <summary>
        /// Reads inNums fixed-size descriptors from one native call into a managed array, treating
        /// the unmanaged block as a contiguous run of records. With inNums of 3, bufferSize is 36
        /// and the records start at offsets 0, 12 and 24. outDescs is created before the call, so
        /// on failure the caller gets inNums default entries rather than null. A negative inNums
        /// throws when the array is created, before any unmanaged memory is taken.
        /// </summary>
        public static ErrorCode GetContainerDesc(IntPtr inRef, Int32 inNums, out EdsContainerDesc[] outDescs)
        {
            ErrorCode ret = ErrorCode.EDS_ERR_CODE_;
            // Marshal.SizeOf gives the unmanaged size, 12 bytes with the three four-byte fields.
            // Adding a field to EdsContainerDesc changes both the buffer size and the stride.
            int structSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(EdsContainerDesc));
            int bufferSize = structSize * inNums;
            outDescs = new EdsContainerDesc[inNums];
            IntPtr raw = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);

            ret = EdsCfpGetContainerDesc(inRef, (uint)bufferSize, raw);
            if (ret == ErrorCode.EDS_ERR_OK)
            {
                for (int i = 0; i < inNums; i++)
                {
                    // Adding an int to an IntPtr advances it by that many bytes, so each step
                    // moves one whole record.
                    IntPtr iptr = raw + structSize * i;
                    outDescs[i] = System.Runtime.InteropServices.Marshal.PtrToStructure<EdsContainerDesc>(iptr);
                }
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(raw);
            return ret;
        }

        /// <summary>
        /// Fills a caller-supplied array whose Length sets how many bytes are requested as
        /// BytesContainer data, so the array must be sized before the call. This method only writes
        /// into the array and never replaces it. The copy back runs whatever ret is, so the
        /// contents mean something only when ret is EDS_ERR_OK.
        /// </summary>
        public static ErrorCode EdsCfpGetContainerData(IntPtr inRef, ContainerID inId, ref byte[] inBytes)
        {
            ErrorCode ret;
            int bytes = inBytes.Length;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            ret = EdsCfpGetContainerData(inRef, inId, EdsDataType.BytesContainer, (uint)bytes, iptr);
            System.Runtime.InteropServices.Marshal.Copy(iptr, inBytes, 0, bytes);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);
        }

        /// <summary>
        /// Reads four bytes as UInt32Container data. ReadInt32 returns a signed int, and the cast
        /// keeps the bit pattern in the default unchecked context: a stored 0xFFFFFFFF reads as -1
        /// and comes out as 4294967295. outInt32Data is assigned whatever ret is, so test ret
        /// before using it.
        /// </summary>
        public static ErrorCode EdsCfpGetContainerData(IntPtr inRef, ContainerID inId, out UInt32 outInt32Data)
        {
            ErrorCode ret;
            int bytes = 4;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            ret = EdsCfpGetContainerData(inRef, inId, EdsDataType.UInt32Container, (uint)bytes, iptr);
            outInt32Data = (UInt32)System.Runtime.InteropServices.Marshal.ReadInt32(iptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);
        }

        /// <summary>
        /// Same pattern with eight bytes and UInt64Container. The cast from ReadInt64 keeps the bit
        /// pattern, so -1 becomes 18446744073709551615; the value is assigned whatever ret is.
        /// </summary>
        public static ErrorCode EdsCfpGetContainerData(IntPtr inRef, ContainerID inId, out UInt64 outInt64Data)
        {
            ErrorCode ret;
            int bytes = 8;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            ret = EdsCfpGetContainerData(inRef, inId, EdsDataType.UInt64Container, (uint)bytes, iptr);
            outInt64Data = (UInt64)System.Runtime.InteropServices.Marshal.ReadInt64(iptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);
        }

        /// <summary>
        /// Stores a bool as UInt32Container data, 1 for true and 0 for false, not as BoolContainer,
        /// by delegating to the UInt32 overload.
        /// </summary>
        public static ErrorCode EdsCfpSetContainerData(IntPtr inRef, ContainerID inId, bool inBool)
        {
            return EdsCfpSetContainerData(inRef, inId, inBool ? (uint)1 : (uint)0);
        }
        /// <summary>
        /// Writes the value into a four-byte block and passes it as UInt32Container. In an
        /// unchecked context the cast to int keeps the bits, so 4294967295 is written as -1, the
        /// same four bytes.
        /// </summary>
        public static ErrorCode EdsCfpSetContainerData(IntPtr inRef, ContainerID inId, UInt32 inData)
        {
            ErrorCode ret;
            int bytes = 4;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            System.Runtime.InteropServices.Marshal.WriteInt32(iptr, (int)inData);
            ret = EdsCfpSetContainerData(inRef, inId, EdsDataType.UInt32Container, (uint)bytes, iptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);
        }

        /// <summary>
        /// Eight-byte counterpart using UInt64Container; the cast to Int64 likewise keeps the bit
        /// pattern.
        /// </summary>
        public static ErrorCode EdsCfpSetContainerData(IntPtr inRef, ContainerID inId, UInt64 inData)
        {
            ErrorCode ret;
            int bytes = 8;
            IntPtr iptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes);
            System.Runtime.InteropServices.Marshal.WriteInt64(iptr, (Int64)inData);
            ret = EdsCfpSetContainerData(inRef, inId, EdsDataType.UInt64Container, (uint)bytes, iptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(iptr);
            return (ret);
        }

        /// <summary>
        /// Fetches two fixed 16-byte values from the native side into fresh managed arrays. Both
        /// arrays are created before the call, so even on failure the caller receives two non-null
        /// 16-byte arrays. Each unmanaged block is freed after the copy step, whatever ret is.
        /// </summary>
        public static ErrorCode GetAESKey(out byte[] key, out byte[] iv)
        {
            ErrorCode ret;
            int keySize = 16;
            int ivSize = 16;
            key = new byte[keySize];
            iv = new byte[ivSize];

            // The import takes no length, so these two sizes alone decide how many bytes are read
            // back.
            IntPtr keyP = System.Runtime.InteropServices.Marshal.AllocHGlobal(keySize);
            IntPtr ivP = System.Runtime.InteropServices.Marshal.AllocHGlobal(ivSize);

            ret = EdsCfpGetAESKey(keyP, ivP);
            // On an error the arrays stay zeroed rather than being copied from the unfilled blocks.
            if (ret == ErrorCode.EDS_ERR_OK)
            {
                // Both the key and the IV are 16 bytes, so a single loop fills them together; the
                // bound must change if ivSize ever differs from keySize.
                for (int i = 0; i < keySize; i++)
                {
                    key[i] = System.Runtime.InteropServices.Marshal.ReadByte(keyP, i);
                    iv[i] = System.Runtime.InteropServices.Marshal.ReadByte(ivP, i);
                }
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(keyP);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ivP);

            return ret;
        }
        #endregion
        #endregion

        #region vExperiment_CFP_defines_1_1_0
        #region Enum
        #region enum EdsBasicEnums
        /// <summary>
        /// Explicit values run from 0 to 10, with 0 as the INVALID member. Writing one through the
        /// UInt32 setter takes a cast to UInt32.
        /// </summary>
        public enum NETWORK_AUTHENTICATION_N : uint
        {
            NETWORK_AUTHENTICATION_INVALID = 0,
            NETWORK_AUTHENTICATION_OPEN = 1,
            NETWORK_AUTHENTICATION_SHARED = 2,
            NETWORK_AUTHENTICATION_WPA_PSK = 3,
            NETWORK_AUTHENTICATION_WPA = 4,
            NETWORK_AUTHENTICATION_WPA_NONE = 5,
            NETWORK_AUTHENTICATION_WPA2_PSK = 6,
            NETWORK_AUTHENTICATION_WPA_WPA2_PSK = 7,
            NETWORK_AUTHENTICATION_WPA_EAP = 8,
            NETWORK_AUTHENTICATION_WPA2_EAP = 9,
            NETWORK_AUTHENTICATION_WPA_WPA2_EAP = 10
        };
        public enum NETWORK_ENCRYPTION_N : uint
        {
            NETWORK_ENCRYPTION_INVALID = 0,
            NETWORK_ENCRYPTION_NONE = 1,
            NETWORK_ENCRYPTION_WEP = 2,
            NETWORK_ENCRYPTION_TKIP = 3,
            NETWORK_ENCRYPTION_AES = 4,
            NETWORK_ENCRYPTION_TKIP_AES_MIXED = 5
        };
        public enum NETWORK_KEY_CHAR_TYPE_N : uint
        {
            NETWORK_KEY_CHAR_TYPE_INVALID = 0,
            NETWORK_KEY_CHAR_TYPE_HEX_10 = 1,
            NETWORK_KEY_CHAR_TYPE_HEX_26 = 2,
            NETWORK_KEY_CHAR_TYPE_ASCII_5 = 3,
            NETWORK_KEY_CHAR_TYPE_ASCII_13 = 4,
            NETWORK_KEY_CHAR_TYPE_HEX_64 = 5,
            NETWORK_KEY_CHAR_TYPE_ASCII_8_TO_63 = 6,
        };

        /// <summary>
        /// Declared without a base type, so it is int, unlike the neighbouring uint enums; a cast
        /// is needed to pass it to the UInt32 setter.
        /// </summary>
        public enum NETWORK_DNS_SETTING_N
        {
            NETWORK_DNS_SETTING_INVALID = 0,
            NETWORK_DNS_SETTING_NO_USE = 1,
            NETWORK_DNS_SETTING_MANUAL = 2,
            NETWORK_DNS_SETTING_AUTO = 3,
        };
        /// <summary>
        /// Values 1, 2, 4 and 8 are distinct bits, so several methods fit in one value: ETHER |
        /// WFT_WIRELESS is 5. The enum is not marked Flags, so such a combination prints as a plain
        /// number.
        /// </summary>
        public enum NETWORK_AVAILABLE_TRANS_METHOD_N
        {
            NETWORK_AVAILABLE_TRANS_METHOD_INVALID = 0,
            NETWORK_AVAILABLE_TRANS_METHOD_ETHER = 1,
            NETWORK_AVAILABLE_TRANS_METHOD_BUILT_IN_WIRELESS = 2,
            NETWORK_AVAILABLE_TRANS_METHOD_WFT_WIRELESS = 4,
            NETWORK_AVAILABLE_TRANS_METHOD_EXTERNAL_IF = 8
        };
        public enum NETWORK_WIRELESS_CONNECTION_N : uint
        {
            NETWORK_WIRELESS_CONNECTION_INVALID = 0,
            NETWORK_WIRELESS_CONNECTION_INFRASTRUCTURE = 1,
            NETWORK_WIRELESS_CONNECTION_MICRO_AP_AUTO = 2,
            NETWORK_WIRELESS_CONNECTION_MICRO_AP_MANUAL = 3
        };
        /// <summary>
        /// There is no member for 0 and there are gaps between values, so
        /// default(NETWORK_COMMUNICATION_MODE_N) and any value read back other than 1, 2, 7 or 17
        /// are unnamed. Enum.IsDefined can test a value read from a container.
        /// </summary>
        public enum NETWORK_COMMUNICATION_MODE_N : uint
        {
            NETWORK_COMMUNICATION_MODE_PTP_PC = 1,
            NETWORK_COMMUNICATION_MODE_FTP = 2,
            NETWORK_COMMUNICATION_MODE_PTP_MOBILE = 7,
            NETWORK_COMMUNICATION_MODE_BROWSERREMOTE = 17
        };
        public enum NETWORK_IP_ADDRESSING_N
        {
            NETWORK_IP_ADDRESSING_INVALID = 0,
            NETWORK_IP_ADDRESSING_DHCP_CLIENT = 1,
            NETWORK_IP_ADDRESSING_DHCP_SERVER_AUTO = 2,
            NETWORK_IP_ADDRESSING_DHCP_SERVER_MANUAL = 3,
            NETWORK_IP_ADDRESSING_AUTO_IP = 4,
            NETWORK_IP_ADDRESSING_MANUAL = 5
        };

        public enum NETWORK_PROXY_SERVER_N
        {
            NETWORK_PROXY_SERVER_INVALID = 0,
            NETWORK_PROXY_SERVER_NO_USE = 1,
            NETWORK_PROXY_SERVER_USE = 2,
        };
        public enum NETWORK_FTP_MODE_N
        {
            NETWORK_FTP_MODE_INVALID = 0,
            NETWORK_FTP_MODE_ACTIVE = 1,
            NETWORK_FTP_MODE_PASSIVE = 2,
        };
        public enum NETWORK_FTP_PATH_OPTION_N
        {
            NETWORK_FTP_PATH_OPTION_INVALID = 0,
            NETWORK_FTP_PATH_OPTION_OFF = 1,
            NETWORK_FTP_PATH_OPTION_ON = 2,
        };
        /// <summary>
        /// As in the other OFF/ON enums here, the two usable states are 1 and 2 and 0 is the
        /// INVALID member, so a zeroed value never names a real choice.
        /// </summary>
        public enum NETWORK_FTP_OPTION_N
        {
            NETWORK_FTP_OPTION_INVALID = 0,
            NETWORK_FTP_OPTION_OFF = 1,
            NETWORK_FTP_OPTION_ON = 2,
        };
        /// <summary>
        /// Unlike most enums in this region, 0 is a real choice, ALL, rather than an INVALID
        /// placeholder.
        /// </summary>
        public enum NETWORK_SHOWIMAGE_N
        {
            NETWORK_SHOWIMAGE_ALL = 0,
            NETWORK_SHOWIMAGE_DAY = 1,
            NETWORK_SHOWIMAGE_RATING = 2,
            NETWORK_SHOWIMAGE_NUMBER = 3,
        };
        /// <summary>
        /// LV1 to LV5 equal their level number, OFF is 0, and ALL is 6, one past the highest level.
        /// </summary>
        public enum NETWORK_SHOWIMAGE_RATING_N
        {
            NETWORK_SHOWIMAGE_RATING_OFF = 0,
            NETWORK_SHOWIMAGE_RATING_LV1 = 1,
            NETWORK_SHOWIMAGE_RATING_LV2 = 2,
            NETWORK_SHOWIMAGE_RATING_LV3 = 3,
            NETWORK_SHOWIMAGE_RATING_LV4 = 4,
            NETWORK_SHOWIMAGE_RATING_LV5 = 5,
            NETWORK_SHOWIMAGE_RATING_ALL = 6,
        };

        public enum NETWORK_FTPS_MODE_N
        {
            NETWORK_FTPS_MODE_INVALID = 0,
            NETWORK_FTPS_MODE_FTP = 1,
            NETWORK_FTPS_MODE_FTPS = 2,
            NETWORK_FTPS_MODE_SFTP = 3,
        };

        public enum NETWORK_SFTP_MODE_N
        {
            NETWORK_SFTP_MODE_INVALID = 0,
            NETWORK_SFTP_MODE_EXPLICIT = 1,
            NETWORK_SFTP_MODE_IMPLICIT = 2,
        };

        /// <summary>
        /// Member values equal the version numbers they name, with 0 as INVALID.
        /// </summary>
        public enum NETWORK_SFTP_SSH_VERSION_N
        {
            NETWORK_SFTP_SSH_VERSION_INVALID = 0,
            NETWORK_SFTP_SSH_VERSION_1 = 1,
            NETWORK_SFTP_SSH_VERSION_2 = 2,
        };

        /// <summary>
        /// Follows the same 0 INVALID, 1 and 2 pattern as the FTP option enums, so only 1 and 2
        /// name a setting.
        /// </summary>
        public enum NETWORK_FTPS_TRUST_N
        {
            NETWORK_FTPS_TRUST_INVALID = 0,
            NETWORK_FTPS_TRUST_FALSE = 1,
            NETWORK_FTPS_TRUST_TRUE = 2,
        };

        public enum NETWORK_FTPS_DATA_N
        {
            NETWORK_FTPS_DATA_INVALID = 0,
            NETWORK_FTPS_DATA_PLAIN = 1,
            NETWORK_FTPS_DATA_CIPHER = 2,
        };

        #endregion
        #endregion
        #endregion
    }
}
