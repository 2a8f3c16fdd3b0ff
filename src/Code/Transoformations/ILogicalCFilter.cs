using System.Collections.Generic;
using BelreNor.Code.Types;

namespace BelreNor.Code.Transoformations
{
    /// <summary>
    /// Filters the entities of a logical C file by globs and keys.
    /// </summary>
    public interface ILogicalCFilter
    {
        List<CEntityBase> ApplyAllFilters<T>(LogicalCBase<T> logical_code, string[] ignore_globs, string[] only_globs) where T : Function;
        List<CEntityBase> ApplyOnlyFilter<T>(LogicalCBase<T> logical_code, string[] globs) where T : Function;
        List<CEntityBase> ApplyIgnoreFilter<T>(LogicalCBase<T> logical_code, string[] globs) where T : Function;
    }
}
