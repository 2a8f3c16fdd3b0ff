namespace BelreNor.Code.Types
{
    /// <summary>
    /// A function that "returns" a variable, together with the stubs that set and return it.
    /// </summary>
    public interface IReturnerFunction
    {
        string CreateDeclaration();
        string CreateReturnsFunctionDeclaration();
    }
}
