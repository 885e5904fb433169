using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// 3×3 matrix widget.
    /// </summary>
    [WidgetGuid('m', 'x', '3', '3')]
    public class WidgetMatrix33 : WidgetMatrix
    {
        public WidgetMatrix33(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }

        public override int NumRows
        {
            get { return 3; }
        }

        public override int NumColumns
        {
            get { return 3; }
        }
    }
}
