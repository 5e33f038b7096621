// Stand-in for Microsoft.Office.Core (Office.dll): the ribbon interfaces that the add-in and the
// stand-in host call.
namespace Microsoft.Office.Core
{
    public interface IRibbonControl
    {
        object Context { get; }
        string Id { get; }
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }
}
