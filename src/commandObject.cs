namespace velvitra
{
    /// <summary>
    /// The one command queued for gsehandler's worker; cmd is None when nothing is pending.
    /// </summary>
    public class commandObject
    {
        public COMMAND cmd = COMMAND.None;
        public bundlehandler bundle;
        public wellano_config cfg;
        public wellano_outputs outputs;
    }
}
