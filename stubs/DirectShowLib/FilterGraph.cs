// Stands in for DirectShow's filter graph manager and capture graph builder as DirectShowLib
// hands them out (DirectShow is a Windows host and not served here): filters are added and their
// pins connected; Run, Pause and Stop start and stop the sources; a source file is a still image
// that System.Drawing reads, any other file fails with VFW_E_UNKNOWN_FILE_TYPE.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DirectShowLib
{
    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaSeeking, IMediaEventEx
    {
        private readonly List<BaseFilter> filters = new List<BaseFilter>();

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            BaseFilter filter = (BaseFilter)pFilter;
            filter.Name = pName;
            filter.Graph = this;
            filters.Add(filter);
            return 0;
        }

        public int AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = null;
            Bitmap picture;
            try
            {
                picture = new Bitmap(lpcwstrFileName);
            }
            catch (Exception)
            {
                return DsError.VFW_E_UNKNOWN_FILE_TYPE;
            }
            using (picture)
            {
                ppFilter = new PictureSource(picture, false, "Output", "Output", Guid.Empty);
            }
            return AddFilter(ppFilter, lpcwstrFilterName);
        }

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            return ((Pin)ppinOut).Connect((Pin)ppinIn);
        }

        public int Run()
        {
            filters.ForEach(f => f.Run());
            return 0;
        }

        /// <summary>Paused, the sources send nothing.</summary>
        public int Pause()
        {
            return Stop();
        }

        public int Stop()
        {
            filters.ForEach(f => f.Stop());
            return 0;
        }

        public int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags)
        {
            if (dwCurrentFlags != AMSeekingSeekingFlags.NoPositioning)
                filters.ForEach(f => f.Seek(pCurrent.ToInt64()));
            return 0;
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private IGraphBuilder graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            graph = pfg;
            return 0;
        }

        /// <summary>
        /// Connects the source's free output pin of the category and major type through the
        /// compressor (here: any intermediate filter) to the renderer.
        /// </summary>
        public int RenderStream(Guid pCategory, Guid pType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            BaseFilter source = (BaseFilter)pSource;
            Pin output = source.Pins.Find(p => p.Direction == PinDirection.Output && p.Peer == null && p.Category == pCategory
                && source.OfferedType(p) != null && source.OfferedType(p).majorType == pType);
            if (output == null)
                return DsError.VFW_E_CANNOT_RENDER;
            foreach (IBaseFilter next in new[] { pfCompressor, pfRenderer })
            {
                Pin input = ((BaseFilter)next).FreePin(PinDirection.Input);
                int hr = input == null ? DsError.VFW_E_CANNOT_RENDER : graph.Connect(output, input);
                if (hr < 0)
                    return hr;
                output = ((BaseFilter)next).FreePin(PinDirection.Output);
                if (output == null)
                    break;
            }
            return 0;
        }
    }
}
