/*
 * Declares a widget that holds other widgets and reports its runtime class name, and that name's
 * string hash as its type id.
 */
namespace Elder.Core.Interface
{
    /// <summary>
    /// A widget that only holds other widgets.
    /// </summary>
    public class Container : WidgetBase
    {
        public Container(string name, string[] arguments)
            : base(name, arguments)
        {
        }

        public override int TypeId
        {
            // GetType gives the runtime class, so a subclass reports its own name and id, not
            // Container's.
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }
    }
}
