namespace SoltaNor.Types.Base
{
    /// <summary>
    /// A multi-dimensional data object: an array of any number of dimensions whose cells are read
    /// by address. Dimensions are numbered from 1 (1 = x/width, 2 = y/height); addresses are
    /// 0-based, one entry per dimension.
    /// </summary>
    public interface IMDO
    {
        int DimensionCount { get; }
        int GetSize(int dimension);
        object GetValueAsObject(params int[] addr);
    }

    public interface IMDO<T> : IMDO
    {
        T GetValue(params int[] addr);
    }

    public interface IMatrix<T> : IMDO<T>
    {
        int Width { get; }
        int Height { get; }
    }
}
