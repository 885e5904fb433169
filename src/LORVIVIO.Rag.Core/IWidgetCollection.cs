using System;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Tells when widgets come and go.
    /// </summary>
    public interface IWidgetCollection
    {
        event EventHandler<IWidget> WidgetAdded;

        event EventHandler<IWidget> WidgetRemoved;

        event EventHandler WidgetsCleared;
    }
}
