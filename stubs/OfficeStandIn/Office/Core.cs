// Stand-in for the Office ribbon host's interfaces (Microsoft.Office.Core), NOT the real Office
// interop assembly. Only the members the add-in calls are declared; a test harness implements
// IRibbonUI and IRibbonControl to play the host's part.
namespace Microsoft.Office.Core
{
    /// <summary>Implemented by an add-in's ribbon: the host asks it for its ribbon XML.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>The ribbon handed to the add-in's onLoad callback.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
        void ActivateTab(string ControlID);
    }

    /// <summary>The control passed to every ribbon callback.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
    }
}
