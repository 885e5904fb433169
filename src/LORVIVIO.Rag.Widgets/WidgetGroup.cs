using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Group widget; a group with no parent is a bank.
    /// </summary>
    [WidgetGuid('g', 'r', 'u', 'p')]
    public class WidgetGroup : WidgetGroupBase
    {
        public WidgetGroup(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
    }
}
