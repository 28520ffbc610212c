// Stand-in for Office's ribbon interfaces (Microsoft.Office.Core): only the members the add-in and
// the host call. Outlook implements IRibbonControl and IRibbonUI; here the host does.
namespace Microsoft.Office.Core {
    public interface IRibbonExtensibility {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl {
        string Id { get; }
        object Context { get; }
    }

    public interface IRibbonUI {
    }
}
