namespace SoltaNor.Types.Base
{
    /// <summary>
    /// A one-dimensional data object over an array. The conversion to T[] hands out that array
    /// itself, so writing into it changes the vector.
    /// </summary>
    public class Vector<T> : IMDO<T>
    {
        private readonly T[] data;

        public Vector(int length) : this(new T[length]) { }

        public Vector(int length, T init) : this(length)
        {
            for (int i = 0; i < length; i++)
                data[i] = init;
        }

        private Vector(T[] data)
        {
            this.data = data;
        }

        public int Length
        {
            get { return data.Length; }
        }

        public T this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        public int DimensionCount
        {
            get { return 1; }
        }

        public int GetSize(int dimension)
        {
            return dimension == 1 ? Length : 1;
        }

        public T GetValue(params int[] addr)
        {
            return data[addr[0]];
        }

        public object GetValueAsObject(params int[] addr)
        {
            return GetValue(addr);
        }

        public static implicit operator T[](Vector<T> vector)
        {
            return vector == null ? null : vector.data;
        }

        public static implicit operator Vector<T>(T[] data)
        {
            return data == null ? null : new Vector<T>(data);
        }
    }
}
