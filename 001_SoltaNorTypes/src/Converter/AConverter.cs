using SoltaNor.Types.Base;

namespace SoltaNor.Types.Converter
{
    /// <summary>
    /// Reads a data object of one element type as another: each cell is converted when it is
    /// read. Size and dimensions are the source's; without a source there are no dimensions and
    /// every cell reads as the default value.
    /// </summary>
    public abstract class AConverter<TSrc, TDst> : IMDO<TDst>
    {
        private readonly IMDO<TSrc> source;
        private readonly TSrc defaultValue;

        protected AConverter(TSrc defaultValue) : this(null, defaultValue) { }

        protected AConverter(IMDO<TSrc> source, TSrc defaultValue)
        {
            this.source = source;
            this.defaultValue = defaultValue;
        }

        protected TSrc GetSourceValue(int[] addr)
        {
            return source == null ? defaultValue : source.GetValue(addr);
        }

        public abstract TDst GetValue(params int[] addr);

        public int DimensionCount
        {
            get { return source == null ? 0 : source.DimensionCount; }
        }

        public int GetSize(int dimension)
        {
            return source == null ? 0 : source.GetSize(dimension);
        }

        public object GetValueAsObject(params int[] addr)
        {
            return GetValue(addr);
        }
    }
}
