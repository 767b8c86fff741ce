namespace BranoVex
{
    /// <summary>
    /// Platform output of the SDK's log, one method per level.
    /// </summary>
    internal interface IALLogPrinter
    {
        void V(string tag, string msg);
        void D(string tag, string msg);
        void I(string tag, string msg);
        void W(string tag, string msg);
        void E(string tag, string msg);
        void A(string tag, string msg);
    }
}
