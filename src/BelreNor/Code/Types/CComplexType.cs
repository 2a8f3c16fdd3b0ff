namespace BelreNor.Code.Types
{
    /// <summary>
    /// Base class that represents enum, union, and struct types.
    /// </summary>
    public class CComplexType : CType
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public CComplexType()
        {
            // Every subclass, including CEnum, is flagged complex when it is constructed, so
            // callers can test IsComplex instead of the concrete type.
            this.IsComplex = true;
        }
    }

    /// <summary>
    /// Represents an enum type.
    /// </summary>
    public class CEnum : CComplexType
    {
    }
}
