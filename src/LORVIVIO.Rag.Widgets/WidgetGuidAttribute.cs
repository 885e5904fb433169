using System;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Names the four-character GUID that the game uses for a widget type; WidgetFactory
    /// registers each widget class that carries one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class WidgetGuidAttribute : Attribute
    {
        #region Constructors
        public WidgetGuidAttribute(char first, char second, char third, char fourth)
        {
            Guid = new WidgetGuid(first, second, third, fourth);
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// GUID of the widget type.
        /// </summary>
        public WidgetGuid Guid { get; private set; }
        #endregion // Properties
    }
}
