// Stand-in for System.Runtime.InteropServices.Marshal as the add-in calls it. C# finds this global
// class before the add-in's using directives. The stand-in's Outlook objects are plain .NET
// objects, which the real Marshal refuses; real COM objects are handed on to it.
public static class Marshal {
    public static int ReleaseComObject(object o) {
        if (System.Runtime.InteropServices.Marshal.IsComObject(o))
            return System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
        return 0;
    }
}
