using BelreNor.Code.Types;

namespace BelreNor.Code.Determination
{
    /// <summary>
    /// Meta information that describes a function as one side of a property.
    /// </summary>
    public interface IPropertiesMeta
    {
        /// <summary>
        /// Returns the meta that matches the function, or null; PropertiesBase always returns null.
        /// </summary>
        IPropertiesMeta Match(Function function);
    }
}
