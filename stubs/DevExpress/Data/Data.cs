// Stand-in for DevExpress.Data (SelectionChangedEventArgs/Handler): the arguments a grid view raises when its row
// selection changes. DevExpress.Data.Filtering is a namespace named by a using; nothing in it is called.
using System;

namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : EventArgs
    {
        internal SelectionChangedEventArgs() { }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Data.Filtering
{
    internal static class NamespaceAnchor { }
}
