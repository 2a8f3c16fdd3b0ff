namespace BelreNor.Utils
{
    /// <summary>
    /// Searches for script blocks between a start and an end token.
    /// </summary>
    public interface IMetaScriptParser
    {
        string[] FindScriptBlocks(string content, string startToken, string endToken);
    }
}
