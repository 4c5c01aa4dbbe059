/*
 * Runs a two-pass round trip on a settings file through the native wrapper. Main initializes the
 * library and calls Run once to create the file and write an SSID and an IPv4 address; only if
 * that succeeds does it call Run again to reopen the file read-only and print both values. Run
 * walks the container path Data, Nset, Nwst, then Wset and Ipv4 beneath Nwst, through Open, which
 * creates or fetches each level and records every handle it obtains in a shared list. Each step
 * runs only while the error code is still OK, and the collected handles are released at the end
 * wherever it stopped.
 */
using System;
using System.Collections.Generic;
using DotnetEdsNIFParse;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;
using ContainerID = DotnetEdsNIFParse.NIFParseWrap.ContainerID;
using EdsFileCreateDisposition = DotnetEdsNIFParse.NIFParseWrap.EdsFileCreateDisposition;
using EdsAccess = DotnetEdsNIFParse.NIFParseWrap.EdsAccess;

namespace DotnetEdsNIFParse.Example
{
    /// <summary>
    /// Writes an SSID and an IPv4 address to a settings file, then opens the file again and prints
    /// them back: dotnet run --project example -- FILE SSID IPV4
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 marks bad usage, kept apart from 1, which reports a library error.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- FILE SSID IPV4");
                return 2;
            }
            ErrorCode err = NIFParseWrap.EdsCfpInitialize();
            if (err == ErrorCode.EDS_ERR_OK)
            {
                // The write pass must finish first, because the read pass opens the file with
                // OpenExisting and so fails if nothing was written.
                err = Run(args[0], true, args[1], args[2]);
                if (err == ErrorCode.EDS_ERR_OK)
                    err = Run(args[0], false, null, null);
                // Terminate runs only when Initialize succeeded, so a failed initialization is
                // reported without a matching terminate.
                NIFParseWrap.EdsCfpTerminate();
            }
            if (err != ErrorCode.EDS_ERR_OK)
            {
                Console.Error.WriteLine(NIFParseUtil.ErrorToString(err));
                return 1;
            }
            return 0;
        }

        private static ErrorCode Open(IntPtr parent, ContainerID id, bool create, List<IntPtr> refs, out IntPtr child)
        {
            // With create true an empty child container is built; with false the child must
            // already exist in the opened file.
            ErrorCode err = create ? NIFParseWrap.EdsCfpCreateContainer(parent, id, out child) : NIFParseWrap.EdsCfpGetContainer(parent, id, out child);
            // Only handles from successful calls go into refs, so the release loop in Run sees
            // only handles the library returned.
            if (err == ErrorCode.EDS_ERR_OK)
                refs.Add(child);
            return err;
        }

        private static ErrorCode Run(string file, bool write, string ssid, string ipv4)
        {
            List<IntPtr> refs = new List<IntPtr>();
            IntPtr root, data = IntPtr.Zero, nset = IntPtr.Zero, nwst = IntPtr.Zero, wset = IntPtr.Zero, ipv4Ref = IntPtr.Zero;
            byte[] address = null;
            // Write mode uses CreateAlways with read-write access, which EdsCfpReflectProperty
            // needs; read mode opens an existing file read-only.
            ErrorCode err = NIFParseWrap.EdsCfpCreateRef(file, write ? EdsFileCreateDisposition.CreateAlways : EdsFileCreateDisposition.OpenExisting,
                write ? EdsAccess.ReadWrite : EdsAccess.Read, out root);
            if (err == ErrorCode.EDS_ERR_OK)
            {
                refs.Add(root);
                err = Open(root, ContainerID.kEdsContainerID_Root_Data, write, refs, out data);
            }
            if (err == ErrorCode.EDS_ERR_OK)
                err = Open(data, ContainerID.kEdsContainerID_Root_Data_Nset, write, refs, out nset);
            if (err == ErrorCode.EDS_ERR_OK)
                err = Open(nset, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst, write, refs, out nwst);
            if (err == ErrorCode.EDS_ERR_OK)
                err = Open(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Wset, write, refs, out wset);
            // Ipv4 is a sibling of Wset, so both are opened from the same Nwst handle.
            if (err == ErrorCode.EDS_ERR_OK)
                err = Open(nwst, ContainerID.kEdsContainerID_Root_Data_Nset_Nwst_Ipv4, write, refs, out ipv4Ref);

            if (write)
            {
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseUtil.SetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, ssid);
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseUtil.V4addressStringToBytes(ipv4, out address);
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseUtil.SetByteData(ipv4Ref, ContainerID.kEdsDataID_Ipv4_ipad, address);
                // This runs last, after every value is set, so a failed set or an unparsable
                // address stops the pass before the root is reflected to the file.
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseWrap.EdsCfpReflectProperty(root);
            }
            else
            {
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseUtil.GetStringData(wset, ContainerID.kEdsDataID_Wset_ssid, out ssid);
                if (err == ErrorCode.EDS_ERR_OK)
                    err = NIFParseUtil.GetByteData(ipv4Ref, ContainerID.kEdsDataID_Ipv4_ipad, out address);
                if (err == ErrorCode.EDS_ERR_OK)
                    Console.WriteLine("SSID: " + ssid + "\nIPv4: " + NIFParseUtil.V4addressString(address));
            }
            // Release runs for every collected handle even after an earlier failure, and Run
            // returns the first error, not any release result.
            foreach (IntPtr made in refs)
                NIFParseWrap.EdsCfpRelease(made);
            return err;
        }
    }
}
