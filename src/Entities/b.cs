namespace Model.Entities
{
    /// <summary>
    /// A small tuple of a flag, a value and a tag. A struct, so an empty search yields a default
    /// (tag 0) rather than null.
    /// </summary>
    public struct b<T1, T2, T3>
    {
        public T1 flag;
        public T2 value;
        public T3 tag;

        public b(T1 flag, T2 value, T3 tag)
        {
            this.flag = flag;
            this.value = value;
            this.tag = tag;
        }
    }
}
