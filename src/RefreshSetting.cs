/*
 * Lists how often a view refreshes: never, once, or every time.
 */
namespace velvitra
{
    public enum RefreshSetting
    {
        Off,
        Once,
        Always
    }
}
