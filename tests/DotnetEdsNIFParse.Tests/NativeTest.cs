using System;
using DotnetEdsNIFParse;
using Xunit;

using ErrorCode = DotnetEdsNIFParse.NIFParseWrap.ErrorCode;
using ContainerID = DotnetEdsNIFParse.NIFParseWrap.ContainerID;

namespace DotnetEdsNIFParse.Tests
{
    /// <summary>
    /// Each test runs between EdsCfpInitialize and EdsCfpTerminate; the native library's state is
    /// global, so these tests share one collection and do not run in parallel.
    /// </summary>
    [Collection("Native")]
    public abstract class NativeTest : IDisposable
    {
        protected NativeTest()
        {
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpInitialize());
        }

        public void Dispose()
        {
            NIFParseWrap.EdsCfpTerminate();
        }

        protected static IntPtr Create(IntPtr parent, ContainerID id)
        {
            IntPtr child;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpCreateContainer(parent, id, out child));
            return child;
        }

        protected static IntPtr Get(IntPtr parent, ContainerID id)
        {
            IntPtr child;
            Assert.Equal(ErrorCode.EDS_ERR_OK, NIFParseWrap.EdsCfpGetContainer(parent, id, out child));
            return child;
        }
    }
}
