// Stands in for DirectShowLib's DirectShow interfaces (DirectShow is a Windows host and not served
// here): plain managed interfaces with the members 011 calls; methods return HRESULTs (0 = S_OK).
using System;

namespace DirectShowLib
{
    public interface IPin
    {
        int QueryId(out string id);
        int QueryPinInfo(out PinInfo pinInfo);
        int QueryDirection(out PinDirection pinDirection);
        int ConnectedTo(out IPin pin);
        int EnumMediaTypes(out IEnumMediaTypes enumMediaTypes);
    }

    public interface IEnumPins
    {
        /// <summary>Fetches up to cPins pins; writes the count to pcFetched (if not zero); S_FALSE when fewer remained.</summary>
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
    }

    public interface IBaseFilter
    {
        int EnumPins(out IEnumPins ppEnum);
        int FindPin(string id, out IPin ppPin);
        int QueryFilterInfo(out FilterInfo pInfo);
    }

    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int Connect(IPin ppinOut, IPin ppinIn);
    }

    public interface IGraphBuilder : IFilterGraph
    {
        int AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int RenderStream(Guid pCategory, Guid pType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
    }

    public interface IMediaSeeking
    {
        int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
    }

    public interface IMediaEventEx
    {
    }

    public interface IMediaSample
    {
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pmt);
        int GetConnectedMediaType(AMMediaType pmt);
        /// <summary>whichMethodToCallback 1: BufferCB with a copy of each sample's data.</summary>
        int SetCallback(ISampleGrabberCB pCallback, int whichMethodToCallback);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double sampleTime, IMediaSample pSample);
        int BufferCB(double sampleTime, IntPtr pBuffer, int bufferLen);
    }

    /// <summary>No filter of the stand-in offers property pages.</summary>
    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pPages);
    }

    public interface IAMVfwCompressDialogs
    {
        int ShowDialog(VfwCompressDialogs iDialog, IntPtr hwnd);
    }
}
