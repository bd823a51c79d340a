/*
 * Outcome of a parse: failure, value unchanged, or value updated.
 */
namespace velvitra
{
    public enum parseResult
    {
        Error,
        NoUpdateVal,
        UpdatedVal
    }
}
