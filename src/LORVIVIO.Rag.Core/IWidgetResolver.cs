namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Finds widgets by id and keeps track of the ones created and destroyed.
    /// </summary>
    public interface IWidgetResolver
    {
        IWidget GetWidgetById(uint widgetId);

        void TrackWidget(IWidget widget);

        void WidgetDestroyed(IWidget widget);
    }
}
