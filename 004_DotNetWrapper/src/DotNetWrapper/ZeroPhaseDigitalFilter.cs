/*
 * Holds a native filter pointer that Module1.@new supplies when the object is constructed, and
 * hands it to Module1.delete when Dispose is called, which then resets the field to null.
 */
namespace DotNetWrapper {
using System;
using System.Runtime.InteropServices;

public class ZeroPhaseDigitalFilter : IDisposable 
{
    internal unsafe ZerophaseDigitalFilter.Filter* _nativeFilter = null;

    public unsafe ZeroPhaseDigitalFilter()
    {
	this._nativeFilter = (ZerophaseDigitalFilter.Filter*)Module1.@new(1u);

    }
    #region Implementation of IDisposable
    private unsafe void ReleaseNativeFilter() 
    {
	Module1.delete(this._nativeFilter, 1u);
	// Clearing the field leaves no pointer to the released native filter in this object.
	this._nativeFilter = null;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseNativeFilter();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
}
