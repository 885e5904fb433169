using System.Collections.Generic;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// A widget that holds other widgets; a top-level group is a bank.
    /// </summary>
    public interface IWidgetGroup : IWidget
    {
        IReadOnlyCollection<IWidget> Children { get; }

        int OpenCount { get; }

        void AddChild(IWidget widget);

        void RemoveChild(IWidget widget);

        void AddOpenReference();

        void RemoveOpenReference();
    }
}
