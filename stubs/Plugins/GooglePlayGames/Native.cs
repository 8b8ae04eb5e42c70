// Stand-in for the Google Play Games plugin's native video bindings (GooglePlayGames.Native): the device-side
// library is not here, so its responses live in a managed handle table that a device (or a test) fills.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames.Native.Cwrapper
{
    internal static class CommonErrorStatus
    {
        internal enum ResponseStatus
        {
            VALID = 1,
            VALID_BUT_STALE = 2,
            ERROR_LICENSE_CHECK_FAILED = -1,
            ERROR_INTERNAL = -2,
            ERROR_NOT_AUTHORIZED = -3,
            ERROR_VERSION_UPDATE_REQUIRED = -4,
            ERROR_TIMEOUT = -5
        }
    }

    internal static class VideoManager
    {
        private class CaptureCapabilitiesResponse
        {
            internal CommonErrorStatus.ResponseStatus status;
            internal IntPtr capabilities;
        }

        // The native objects by handle; handles are fresh and never zero.
        internal static readonly Dictionary<IntPtr, object> Handles = new Dictionary<IntPtr, object>();
        internal static int DisposedResponses;
        private static long lastHandle;

        private static IntPtr Put(object entry)
        {
            IntPtr handle = new IntPtr(++lastHandle);
            Handles[handle] = entry;
            return handle;
        }

        // How a device hands in a response: its handle, with the capabilities (or none) under a handle of their own.
        internal static IntPtr PutCaptureCapabilitiesResponse(CommonErrorStatus.ResponseStatus status, NativeVideoCapabilities capabilities)
        {
            CaptureCapabilitiesResponse response = new CaptureCapabilitiesResponse();
            response.status = status;
            response.capabilities = capabilities == null ? IntPtr.Zero : Put(capabilities);
            return Put(response);
        }

        internal static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
            Handles.Remove(self.Handle);
            DisposedResponses++;
        }

        internal static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return ((CaptureCapabilitiesResponse)Handles[self.Handle]).status;
        }

        internal static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return ((CaptureCapabilitiesResponse)Handles[self.Handle]).capabilities;
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    using GooglePlayGames.Native.Cwrapper;

    // Holds a native pointer and releases it through CallDispose once.
    internal abstract class BaseReferenceHolder : IDisposable
    {
        private IntPtr selfPointer;
        private bool disposed;

        internal BaseReferenceHolder(IntPtr pointer)
        {
            selfPointer = pointer;
        }

        internal HandleRef SelfPtr()
        {
            return new HandleRef(this, selfPointer);
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                CallDispose(SelfPtr());
            }
        }
    }

    // What a device reports it can capture.
    internal class NativeVideoCapabilities
    {
        internal bool IsCameraSupported;
        internal bool IsMicSupported;
        internal bool IsWriteStorageSupported;
        internal bool IsFileCaptureSupported;
        internal bool IsStreamCaptureSupported;
        internal bool IsSdQualitySupported;
        internal bool IsHdQualitySupported;

        internal static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : (NativeVideoCapabilities)VideoManager.Handles[pointer];
        }
    }
}
