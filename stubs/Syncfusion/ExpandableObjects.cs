// Stand-in for Syncfusion's PropertyGrid ExpandableObjects type converter: lets a property grid expand the object's properties.
using System.ComponentModel;

namespace Syncfusion.Windows.PropertyGrid
{
    public class ExpandableObjects : ExpandableObjectConverter
    {
    }
}
