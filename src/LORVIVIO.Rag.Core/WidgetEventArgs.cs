/*
 * Carries one widget in event arguments, for handlers of the WidgetEventHandler delegate.
 */
using System;

namespace LORVIVIO.Rag.Core
{
    public delegate void WidgetEventHandler(object sender, WidgetEventArgs e);

    public class WidgetEventArgs : EventArgs
    {
        public WidgetEventArgs(IWidget widget)
        {
            Widget = widget;
        }

        public IWidget Widget { get; private set; }
    }
}
