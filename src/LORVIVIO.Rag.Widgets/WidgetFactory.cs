using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LORVIVIO.Base.Logging;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Widget factory class.
    /// </summary>
    public class WidgetFactory
    {
        #region Constants
        /// <summary>
        /// Widget factory context.
        /// </summary>
        private const string WIDGET_FACTORY_CTX = "Widget Factory";
        #endregion // Constants

        #region Variables
        /// <summary>
        /// Log instance.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// Widget types in the application.
        /// </summary>
        private readonly IDictionary<WidgetGuid, Type> _widgetTypes =
            new Dictionary<WidgetGuid, Type>();
        #endregion // Variables

        #region Constructor(s)
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="log"></param>
        public WidgetFactory(ILog log)
        {
            // Discovery runs once here, so a widget assembly loaded after this factory is built is
            // never registered.
            _log = log;

            _log.ProfileCtx(WIDGET_FACTORY_CTX, "Discovering widgets.");
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The match is by assembly name prefix, ignoring case; widget types in assemblies
                // with any other name are not found.
                if (assembly.GetName().Name.StartsWith("LORVIVIO.Rag.Widgets", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterWidgetTypesInAssembly(assembly);
                }
            }
            _log.ProfileEnd();
        }
        #endregion // Constructor(s)

        #region Public Methods
        /// <summary>
        /// Creates a new widget.
        /// </summary>
        /// <param name="guid">GUID associated to this widget</param>
        /// <param name="widgetId">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        /// <returns>New widget.</returns>
        public IWidget CreateWidget(WidgetGuid guid, uint widgetId, IWidgetResolver resolver, IPacketDispatcher dispatcher)
        {
            Type type;
            // An unregistered GUID still yields a widget, a WidgetUnknown that keeps the GUID, so
            // callers never get null.
            if (!this._widgetTypes.TryGetValue(guid, out type))
            {
                return new WidgetUnknown(widgetId, resolver, dispatcher, guid);
            }
            // Each registered type must have a public constructor taking (uint, IWidgetResolver,
            // IPacketDispatcher), or Activator throws here.
            return (IWidget)Activator.CreateInstance(type, widgetId, resolver, dispatcher);
        }

        /// <summary>
        /// Returns true if this factory has a widget implementation for the supplied GUID.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool IsRegistered(WidgetGuid guid)
        {
            return _widgetTypes.ContainsKey(guid);
        }
        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Register all widget types in an assembly.
        /// </summary>
        /// <param name="assembly"></param>
        private void RegisterWidgetTypesInAssembly(Assembly assembly)
        {
            Type widgetInterface = typeof(IWidget);
            // GetTypes throws if any type in the assembly cannot be loaded, which would stop
            // discovery inside the constructor.
            IEnumerable<Type> types = assembly.GetTypes().Where(type => type.IsClass && !type.IsAbstract);
            foreach (Type type in types)
            {
                if (!widgetInterface.IsAssignableFrom(type))
                    continue;

                // Only the attribute declared on the type itself counts; a subclass does not
                // inherit its base class's GUID.
                WidgetGuidAttribute attribute = type.GetCustomAttributes(typeof(WidgetGuidAttribute), false).FirstOrDefault() as WidgetGuidAttribute;
                if (attribute != null)
                {
                    // Add throws on a duplicate key, so two widget types with the same GUID make
                    // the factory constructor fail.
                    _widgetTypes.Add(attribute.Guid, type);
                    _log.MessageCtx(WIDGET_FACTORY_CTX, "Registered the '{0}' widget type.", attribute.Guid);
                }
            }
        }
        #endregion // Private Methods
    }
}
