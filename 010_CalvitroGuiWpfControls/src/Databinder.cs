/*
 * Builds IDatabinder objects that connect a UI editor to a property on one component, or to the
 * same property on many components, through component-model property descriptors and type
 * converters. The static factory methods create a single-property binder, a multi-component binder
 * or a binder that combines other binders. Extension methods add command stacks or wrap a binder
 * as read-only or caching. Each binder owns a service registry through which editors, formatting,
 * drawing, validation, background text and command creation are found. Writes go through an undo
 * command stack when one can be obtained, unless command creation is switched off. Values that
 * differ between bound components are reported as a shared sentinel object, which formatting shows
 * as empty and which DatabinderProperties never writes back.
 */
using Calvitro.CommandStacking;
using Calvitro.Collections;
using Calvitro.Gui.Wpf.Controls.Converters;
using Calvitro.Gui.Wpf.Controls.DatabindingFormats;
using Calvitro.Gui.Wpf.Controls.TypeEditors;
using Calvitro.Parser3;
using Calvitro.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Factory and extension entry point. Every binder class it returns is private, so callers only
    /// ever see IDatabinder.
    /// </summary>
    public static class Databinder
    {
        /// <summary>
        /// Looks the property up through the component's type description provider rather than by
        /// reflection, so properties supplied by custom type descriptors are found too. The name
        /// must match exactly, case included, and the first match wins. GetPropertyOwner yields the
        /// object the descriptor must be read from, which can differ from the component. When no
        /// property matches, an ArgumentException is thrown with a translated message that names
        /// the property and the component.
        /// </summary>
        public static IDatabinder FromProperty(this object component, string propertyName)
        {
            ICustomTypeDescriptor ctd = TypeDescriptor.GetProvider(component).GetTypeDescriptor(component.GetType(), component);

            foreach (PropertyDescriptor pd in ctd.GetProperties())
            {
                if (pd.Name == propertyName)
                {
                    return new DatabinderProperty(ctd.GetPropertyOwner(pd), pd);
                }
            }
            throw new ArgumentException(string.Format(GlobalTranslatorService.Translate("property not found: {0} - component: {1}", "", "en"), propertyName, component));
        }
        
        /// <summary>
        /// Skips the lookup entirely. The caller must pass a descriptor that belongs to component,
        /// because nothing checks it.
        /// </summary>
        public static IDatabinder FromProperty(object component, PropertyDescriptor propertyDescriptor)
        {
            return new DatabinderProperty(component, propertyDescriptor);
        }

        /// <summary>
        /// Convenience overload that forwards to the sequence overload. Note that the property name
        /// comes first here and last there.
        /// </summary>
        public static IDatabinder FromProperties(string propertyName, params object[] components)
        {
            return FromProperties(components, propertyName);
        }

        /// <summary>
        /// Resolves the named property on each component in turn, exactly as FromProperty does, and
        /// fails fast. The first component that lacks the property throws ArgumentException, and no
        /// binder is built. An empty sequence produces a binder over no properties.
        /// </summary>
        public static IDatabinder FromProperties(IEnumerable components, string propertyName)
        {
            List<ComponentPropertyPair> list = new List<ComponentPropertyPair>();
            foreach (object component in components)
            {
                ICustomTypeDescriptor ctd = TypeDescriptor.GetProvider(component).GetTypeDescriptor(component.GetType(), component);
                bool found = false;
                foreach (PropertyDescriptor pd in ctd.GetProperties())
                {
                    if (pd.Name == propertyName)
                    {
                        list.Add(new ComponentPropertyPair(ctd.GetPropertyOwner(pd), pd));
                        found = true;
                        // Stopping at the first matching descriptor makes each component
                        // contribute exactly one pair.
                        break;
                    }
                }

                if (!found)
                {
                    throw new ArgumentException(string.Format(GlobalTranslatorService.Translate("property not found: {0} - component: {1}", "", "en"), propertyName, component));
                }
            }

            return new DatabinderProperties(list);
        }

        /// <summary>
        /// Accepts prepared pairs, so components may be bound to differently named properties. The
        /// pairs are not checked.
        /// </summary>
        public static IDatabinder FromProperties(IEnumerable<ComponentPropertyPair> componentProperties)
        {
            return new DatabinderProperties(componentProperties);
        }

        /// <summary>
        /// Registers the stack, wrapped by CommandStackService.Create, in the binder's own registry
        /// and returns the same binder so that calls chain. A null stack leaves the binder
        /// unchanged. On a multi binder the registration reaches every inner binder's registry,
        /// because its registry broadcasts Register.
        /// </summary>
        public static IDatabinder WithCommandStack(this IDatabinder binder, CommandStacking.ICommandStack commandStack)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }

            if (commandStack != null)
            {
                binder.ServiceRegistry.Register<CommandStacking.ICommandStackService>(CommandStackService.Create(commandStack));
            }
            return binder;
        }

        /// <summary>
        /// Same pattern for a provider, which lets a stack be chosen per component. The property
        /// binders ask the provider first and fall back to the stack service only when the provider
        /// returns null.
        /// </summary>
        public static IDatabinder WithCommandStackProvider(this IDatabinder binder, CommandStacking.ICommandStackProvider commandStackProvider)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }

            if (commandStackProvider != null)
            {
                binder.ServiceRegistry.Register<CommandStacking.ICommandStackProvider>(commandStackProvider);
            }
            return binder;
        }

        /// <summary>
        /// Wraps the binder so that every write is dropped. With disposeBinder true, the wrapper
        /// also disposes the inner binder.
        /// </summary>
        public static IDatabinder WithReadOnly(this IDatabinder binder, bool disposeBinder = true)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }

            return new DatabinderReadonly(binder, disposeBinder);
        }

        /// <summary>
        /// Binds several complete binders as one. Reads report a value only when all inner values
        /// agree. Writes go to every inner binder, and each inner binder records its own commands.
        /// </summary>
        public static IDatabinder Multi(IEnumerable<IDatabinder> binders, bool disposeSubBindings=true)
        {
            return new DatabinderMulti(binders, disposeSubBindings);
        }

        /// <summary>
        /// Like Multi, but the commands produced by one write across all inner binders are
        /// gathered. They are pushed onto each real command stack as a single entry, so one undo
        /// reverts the whole write.
        /// </summary>
        public static IDatabinder MultiCombineCommands(IEnumerable<IDatabinder> binders, bool disposeSubBindings = true)
        {
            return new DatabinderMultiCombineCommands(binders, disposeSubBindings);
        }

        /// <summary>
        /// Wraps the binder so that repeated GetValue calls read the underlying property only once
        /// between update notifications.
        /// </summary>
        public static IDatabinder WithCaching(this IDatabinder binder, bool disposeBinder = true)
        {
            if (binder == null)
            {
                throw new ArgumentNullException("binder");
            }

            return new DatabinderCaching(binder, disposeBinder);
        }

        /// <summary>
        /// Swaps standard framework converters for this library's replacements: boolean, enum,
        /// double and float converters, plus nullable wrappers around enum or boolean converters.
        /// Any other converter, including a nullable around another type, is returned unchanged.
        /// The enum branches take the property attributes so that translation can be applied.
        /// </summary>
        private static TypeConverter HandleTypeConverter(AttributeCollection attributes, TypeConverter converter)
        {
            if (converter is BooleanConverter)
            {
                converter = new BoolTypeConverter();
            }
            else if (converter is EnumConverter)
            {
                converter = HandleEnumConverter(attributes, converter as EnumConverter);
            }
            else if (converter is NullableConverter nullableConverter)
            {
                if (nullableConverter.UnderlyingTypeConverter is EnumConverter enumConverter)
                {
                    // The enum handling runs on the underlying converter, and the result is
                    // wrapped again so that null stays a valid value.
                    converter = new NullableComposingConverter(HandleEnumConverter(attributes, enumConverter));
                }
                else if (nullableConverter.UnderlyingTypeConverter is BooleanConverter)
                {
                    // A nullable boolean gets the same BoolTypeConverter as a plain boolean,
                    // without a nullable wrapper.
                    converter = new BoolTypeConverter();
                }
            }
            else if (converter is DoubleConverter)
            {
                converter = new DoubleConversionConverter();
            }
            else if (converter is SingleConverter)
            {
                converter = new FloatConversionConverter();
            }
            return converter;
        }

        /// <summary>
        /// Builds the enum converter in up to two layers. An exact EnumConverter is wrapped so that
        /// it shows display names. When a TranslateableAttribute with Translateable set is present,
        /// the result is wrapped again for translation. Derived enum converters keep their own
        /// conversion and receive only the translation layer.
        /// </summary>
        private static EnumConverter HandleEnumConverter(AttributeCollection attributes, EnumConverter newConverter)
        {
            bool translate = false;
            string countryCode = "de";
            string context = "";
            // Only the first translateable attribute counts. Translate becomes true only in the
            // branch that also assigns countryCode and context, so the initial values never reach
            // EnumTranslateConverter.
            foreach (Attribute attribute in attributes)
            {
                if (attribute is TranslateableAttribute translateableAttribute && translateableAttribute.Translateable)
                {
                    translate = true;
                    countryCode = translateableAttribute.CountryCode;
                    context = translateableAttribute.Context;
                    break;
                }
            }

            // This is an exact type test, not an is test, so subclasses of EnumConverter are left
            // untouched here.
            if (newConverter.GetType() == typeof(EnumConverter))
            {
                newConverter = new EnumValueDisplayNameTypeConverter(newConverter);
            }

            if (translate)
            {
                newConverter = new EnumTranslateConverter(newConverter, context, countryCode);
            }
            return newConverter;
        }

        /// <summary>
        /// Decorator that remembers the last value read from the inner binder; all other members
        /// forward unchanged. The cache is dropped only when the inner binder raises ValueUpdated.
        /// It therefore stays current only for inner binders that raise that event on every change.
        /// </summary>
        private class DatabinderCaching : IDatabinder
        {
            protected readonly IDatabinder m_innerBinder;
            private readonly bool m_disposeInnerBinder;

            public event Action<RefreshProperties> ValueUpdated;

            /// <summary>
            /// The cache uses a separate flag rather than a null check, so a cached null value is
            /// still served without a new read.
            /// </summary>
            private bool m_isCached;
            private object m_cachedValue;

            public DatabinderCaching(IDatabinder innerBinder, bool disposeInnerBinder)
            {
                m_innerBinder = innerBinder;
                m_disposeInnerBinder = disposeInnerBinder;
                // The handler stays subscribed for the wrapper's lifetime. Dispose removes it
                // before optionally disposing the inner binder.
                m_innerBinder.ValueUpdated += InnerBinder_ValueUpdated;
            }

            private void InnerBinder_ValueUpdated(RefreshProperties obj)
            {
                // Invalidating before forwarding means listeners that call GetValue in their
                // handler already read the fresh value.
                m_isCached = false;
                ValueUpdated?.Invoke(obj);
            }

            public IEnumerable<IDatabindingEditor> Editors
            {
                get
                {
                    return m_innerBinder.Editors;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return m_innerBinder.IsReadOnly;
                }
            }

            public bool StandardValuesExclusive
            {
                get
                {
                    return m_innerBinder.StandardValuesExclusive;
                }
            }

            public bool StandardValuesSupported
            {
                get
                {
                    return m_innerBinder.StandardValuesSupported;
                }
            }

            public IServiceRegistry ServiceRegistry
            {
                get
                {
                    return m_innerBinder.ServiceRegistry;
                }
            }
            
            public void SetFromString(string text)
            {
                m_innerBinder.SetFromString(text);
            }

            public string ConvertToString(object value)
            {
                return m_innerBinder.ConvertToString(value);
            }

            public void Dispose()
            {
                m_innerBinder.ValueUpdated -= InnerBinder_ValueUpdated;
                if (m_disposeInnerBinder)
                {
                    m_innerBinder.Dispose();
                }
            }

            public string GetEmptyValueText()
            {
                return m_innerBinder.GetEmptyValueText();
            }

            public IEnumerable GetStandardValues()
            {
                return m_innerBinder.GetStandardValues();
            }

            /// <summary>
            /// The first call after construction or after an invalidation reads the inner binder.
            /// Later calls return the stored object.
            /// </summary>
            public object GetValue()
            {
                if (!m_isCached)
                {
                    m_cachedValue = m_innerBinder.GetValue();
                    m_isCached = true;
                }
                return m_cachedValue;
            }

            /// <summary>
            /// The cache is not touched here. A write becomes visible in GetValue only after the
            /// inner binder raises ValueUpdated, as the property binders do after each change.
            /// </summary>
            public void SetValue(object value)
            {
                m_innerBinder.SetValue(value);
            }

            /// <summary>
            /// Reads from the inner registry, so the wrapper's ServiceRegistry and the inner binder
            /// share one set of services.
            /// </summary>
            public T GetBindingService<T>() where T : class
            {
                return m_innerBinder.ServiceRegistry.GetService<T>();
            }

            public Type GetValueType()
            {
                return m_innerBinder.GetValueType();
            }

            public void Refresh()
            {
                m_innerBinder.Refresh();
            }

            public void SetDefaultValue()
            {
                m_innerBinder.SetDefaultValue();
            }
        }

        /// <summary>
        /// Multi binder that redirects command stacks during each write. The constructor registers
        /// replacement stack services in all inner registries. Every write first clears the
        /// recording, lets the inner binders run, then pushes what was recorded onto the real
        /// stacks. Dispose unregisters the replacements before the inner binders may be disposed.
        /// </summary>
        private class DatabinderMultiCombineCommands : DatabinderMulti
        {
            readonly CommandsReplacer m_replacer;

            public DatabinderMultiCombineCommands(IEnumerable<IDatabinder> innerBinders, bool disposeSubBindings) : base(innerBinders, disposeSubBindings)
            {
                // The replacer captures the services found at this moment by asking the multi
                // registry, which returns the first non-null service in inner binder order.
                // Replacements exist only for the kinds of service found.
                m_replacer = new CommandsReplacer(ServiceRegistry);
                if (m_replacer.CommandStackService != null)
                {
                    // Register on the multi registry broadcasts, so every inner binder receives
                    // the same replacement object.
                    ServiceRegistry.Register<CommandStacking.ICommandStackService>(m_replacer.CommandStackService);
                }

                if (m_replacer.CommandStackProvider != null)
                {
                    ServiceRegistry.Register<CommandStacking.ICommandStackProvider>(m_replacer.CommandStackProvider);
                }
            }

            /// <summary>
            /// Unregistering comes first because base.Dispose may dispose the inner binders, after
            /// which their registries can no longer be cleaned up.
            /// </summary>
            public override void Dispose()
            {
                if (m_replacer.CommandStackService != null)
                {
                    ServiceRegistry.Unregister<CommandStacking.ICommandStackService>(m_replacer.CommandStackService);
                }
                if (m_replacer.CommandStackProvider != null)
                {
                    ServiceRegistry.Unregister<CommandStacking.ICommandStackProvider>(m_replacer.CommandStackProvider);
                }
                base.Dispose();
            }

            public override void SetFromString(string text)
            {
                // StartRecord, the base call and SetCommands must stay together. SetCommands
                // pushes whatever the dictionary holds, so skipping StartRecord would push the
                // commands of an earlier write a second time.
                m_replacer.StartRecord();
                base.SetFromString(text);
                m_replacer.SetCommands();
            }

            public override void SetValue(object value)
            {
                m_replacer.StartRecord();
                base.SetValue(value);
                m_replacer.SetCommands();
            }

            public override void SetDefaultValue()
            {
                m_replacer.StartRecord();
                base.SetDefaultValue();
                m_replacer.SetCommands();
            }

            /// <summary>
            /// Maps each real command stack to a fresh scratch CommandStack. During a write, an
            /// inner binder that fetches its stack through the replacement services receives the
            /// scratch stack, so its commands execute and are recorded there. SetCommands then
            /// moves the recorded commands onto the real stack as one entry.
            /// </summary>
            private class CommandsReplacer
            {
                /// <summary>
                /// The key is the real stack and the value is its scratch stack. The dictionary is
                /// cleared at the start of every write, so each write begins with empty scratch
                /// stacks.
                /// </summary>
                private readonly Dictionary<ICommandStack, ICommandStack> m_commandStackDict = new Dictionary<ICommandStack, ICommandStack>();

                private readonly CommandStacking.ICommandStackService m_baseCommandStackService;
                private readonly CommandStacking.ICommandStackProvider m_baseCommandStackProvider;

                public readonly CommandStacking.ICommandStackProvider CommandStackProvider;
                public readonly CommandStacking.ICommandStackService CommandStackService;

                public CommandsReplacer(IServiceProvider baseProvider)
                {
                    m_baseCommandStackService = baseProvider.GetService<CommandStacking.ICommandStackService>();
                    if(m_baseCommandStackService != null)
                    {
                        CommandStackService = new CommandStackReplaceService(this);
                    }

                    m_baseCommandStackProvider = baseProvider.GetService<CommandStacking.ICommandStackProvider>();
                    if(m_baseCommandStackProvider != null)
                    {
                        CommandStackProvider = new CommandStackReplaceProviderService(this);
                    }
                }

                public void StartRecord()
                {
                    m_commandStackDict.Clear();
                }

                /// <summary>
                /// For each real stack, a single recorded command is added as is, and several are
                /// wrapped in a CommandMulti named after the first. AddCommand is used rather than
                /// a do-and-add because the commands already ran on the scratch stack. A scratch
                /// stack with no undo commands adds nothing. For example, two inner binders writing
                /// to components that share one real stack give one CommandMulti holding two
                /// commands.
                /// </summary>
                public void SetCommands()
                {
                    foreach (KeyValuePair<ICommandStack, ICommandStack> item in m_commandStackDict)
                    {
                        // Copied into a list because both the count and the first element are
                        // needed. The order is whatever UndoCommands yields.
                        List<ICommand> list = new List<ICommand>(item.Value.UndoCommands());
                        if (list.Count > 0)
                        {
                            if (list.Count == 1)
                            {
                                item.Key.AddCommand(list[0]);
                            }
                            else
                            {
                                item.Key.AddCommand(new CommandMulti(list[0].Name, list));
                            }
                        }
                    }
                }

                private class CommandStackReplaceService : CommandStacking.ICommandStackService
                {
                    private readonly CommandsReplacer m_replacer;
                    public CommandStackReplaceService(CommandsReplacer replacer)
                    {
                        m_replacer = replacer;
                    }

                    /// <summary>
                    /// Returns null when the captured base service yields no stack, so the inner
                    /// binder then sets the value directly. Otherwise it returns the scratch stack
                    /// for that real stack, creating it on the first request within the current
                    /// write.
                    /// </summary>
                    public ICommandStack GetCommandStack()
                    {
                        ICommandStack baseCommandStack = m_replacer.m_baseCommandStackService?.GetCommandStack();
                        if (baseCommandStack == null)
                        {
                            return null;
                        }
                        else
                        {
                            return m_replacer.m_commandStackDict.GetOrCreateAndAdd(baseCommandStack, () => { return new CommandStack(); });
                        }
                    }
                }

                private class CommandStackReplaceProviderService : CommandStacking.ICommandStackProvider
                {
                    private readonly CommandsReplacer m_replacer;
                    public CommandStackReplaceProviderService(CommandsReplacer replacer)
                    {
                        m_replacer = replacer;
                    }

                    /// <summary>
                    /// Same mapping as the service variant, but per component. Components on
                    /// different real stacks get separate scratch stacks and so end up in separate
                    /// entries.
                    /// </summary>
                    public ICommandStack GetCommandStack(object component)
                    {
                        ICommandStack baseCommandStack = m_replacer.m_baseCommandStackProvider?.GetCommandStack(component);
                        if(baseCommandStack == null)
                        {
                            return null;
                        }
                        else
                        {
                            return m_replacer.m_commandStackDict.GetOrCreateAndAdd(baseCommandStack, () => { return new CommandStack(); });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combines full binders as one. Reads merge the inner results: intersections for editors
        /// and standard values, agreement for the value and type, and any-true for read-only.
        /// Writes, refresh and default go to each inner binder in order. The inner binders are
        /// copied into an array once, so the set is fixed after construction.
        /// </summary>
        private class DatabinderMulti : IDatabinder
        {
            private readonly IEnumerable<IDatabinder> m_innerBinders;
            private readonly bool m_disposeSubBindings;
            private readonly IServiceRegistry m_serviceRegistry;

            /// <summary>
            /// Handlers are attached to every inner binder. A subscriber is therefore called once
            /// per inner binder that raises the event, not once per logical change. Add and remove
            /// must see the same binders, which the constructor's array copy ensures.
            /// </summary>
            public event Action<RefreshProperties> ValueUpdated
            {
                add
                {
                    foreach(IDatabinder binder in m_innerBinders)
                    {
                        binder.ValueUpdated += value;
                    }
                }
                remove
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        binder.ValueUpdated -= value;
                    }
                }
            }

            public IServiceRegistry ServiceRegistry
            {
                get
                {
                    return m_serviceRegistry;
                }
            }

            public DatabinderMulti(IEnumerable<IDatabinder> innerBinders, bool disposeSubBindings)
            {
                // ToArray takes a snapshot of the sequence. A lazy query passed in is not
                // re-evaluated by the many loops below, and later changes to the source do not
                // reach this binder.
                m_innerBinders = innerBinders.ToArray();
                m_disposeSubBindings = disposeSubBindings;

                // Built on the same array, so service lookups and registrations cover exactly the
                // bound binders.
                m_serviceRegistry = new ServiceRegistryMulti(m_innerBinders);
            }

            /// <summary>
            /// Keeps the editors whose runtime type every inner binder offers, taking the instances
            /// from the first binder. A null Editors from any binder yields an empty result. For
            /// example, if the first binder offers editors of types A and B and the second only B,
            /// the result is the first binder's B editor. The loop stops as soon as the list is
            /// empty.
            /// </summary>
            public IEnumerable<IDatabindingEditor> Editors
            {
                get
                {
                    List<IDatabindingEditor> list = new List<IDatabindingEditor>();
                    bool initial = true;
                    foreach(IDatabinder binder in m_innerBinders)
                    {
                        if(binder.Editors == null)
                        {
                            list.Clear();
                            break;
                        }
                        else if(initial)
                        {
                            list.AddRange(binder.Editors);
                            initial = false;
                        }
                        else
                        {
                            // Matching is by editor type only, so the editor instances of later
                            // binders are discarded.
                            HashSet<Type> set = new HashSet<Type>(binder.Editors.Convert(item => item.GetType()));
                            // Iterating backwards keeps RemoveAt from shifting entries that are
                            // still to be checked.
                            for(int i = list.Count - 1; i >= 0; i--)
                            {
                                if(!set.Contains(list[i].GetType()))
                                {
                                    list.RemoveAt(i);
                                }
                            }
                        }

                        if(list.Count == 0)
                        {
                            break;
                        }
                    }
                    return list;
                }
            }

            /// <summary>
            /// True when any inner binder is read-only, and also when there are none, so an empty
            /// multi binder never accepts input.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        if (binder.IsReadOnly)
                        {
                            return true;
                        }
                    }
                    return m_innerBinders.Any() == false;
                }
            }

            /// <summary>
            /// True when any inner binder restricts input to its standard values.
            /// </summary>
            public bool StandardValuesExclusive
            {
                get
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        if (binder.StandardValuesExclusive)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// True only when every inner binder supports standard values and at least one inner
            /// binder exists.
            /// </summary>
            public bool StandardValuesSupported
            {
                get
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        if (binder.StandardValuesSupported == false)
                        {
                            return false;
                        }
                    }
                    return m_innerBinders.Any();
                }
            }

            /// <summary>
            /// Each inner binder converts the text with its own converter. An exception from one
            /// stops the loop, and earlier binders stay set.
            /// </summary>
            public virtual void SetFromString(string text)
            {
                foreach (IDatabinder binder in m_innerBinders)
                {
                    binder.SetFromString(text);
                }
            }

            /// <summary>
            /// Registry facade over the inner binders' registries. Lookups return the first
            /// non-null service in binder order, registration goes to all registries, and
            /// unregistration reports true when any of them held the service.
            /// </summary>
            private class ServiceRegistryMulti : IServiceRegistry
            {
                private readonly IEnumerable<IDatabinder> m_innerBinders;
                public ServiceRegistryMulti(IEnumerable<IDatabinder> innerBinders)
                {
                    m_innerBinders = innerBinders;
                }

                public object GetService(Type serviceType)
                {
                    foreach(IDatabinder binder in m_innerBinders)
                    {
                        object o = binder.ServiceRegistry.GetService(serviceType);
                        if(o != null)
                        {
                            return o;
                        }
                    }
                    return null;
                }

                public void Register<T>(T service)
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        binder.ServiceRegistry.Register<T>(service);
                    }
                }

                public bool Unregister<T>(T service)
                {
                    bool wasRegistered = false;
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        // The code uses |= rather than || so that every registry is asked, even
                        // after one has succeeded.
                        wasRegistered |= binder.ServiceRegistry.Unregister<T>(service);
                    }
                    return wasRegistered;
                }
            }

            /// <summary>
            /// The ambiguity sentinel shows as empty text. Otherwise the first inner binder's
            /// converter formats the value, because the loop body returns on its first pass. An
            /// empty multi binder gives an empty string.
            /// </summary>
            public string ConvertToString(object value)
            {
                if (value is ValueUnambiguouslyHolder)
                {
                    return string.Empty;
                }
                else
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        return binder.ConvertToString(value);
                    }
                    return string.Empty;
                }
            }

            public virtual void Dispose()
            {
                if (m_disposeSubBindings)
                {
                    foreach (IDatabinder binder in m_innerBinders)
                    {
                        binder.Dispose();
                    }
                }
            }

            /// <summary>
            /// Returns the translated ambiguity text when the inner values differ. Otherwise it
            /// returns the empty-value text shared by all inner binders, or an empty string when
            /// they disagree about it. For example, if both report the same text, that text is
            /// returned; if one differs, the result is empty.
            /// </summary>
            public string GetEmptyValueText()
            {
                object value;
                if (!IsValueUnambiguously(out value))
                {
                    // The key and language passed to the translator select the text shown.
                    // DatabinderProperties uses the same key.
                    return GlobalTranslatorService.Translate("nicht eindeutig", "", "de");
                }

                bool initial = true;
                string text = string.Empty;
                foreach (IDatabinder binder in m_innerBinders)
                {
                    if (initial)
                    {
                        text = binder.GetEmptyValueText();
                        initial = false;
                    }
                    else if (text != binder.GetEmptyValueText())
                    {
                        return string.Empty;
                    }
                }
                return text;
            }

            /// <summary>
            /// Intersects the standard values of all inner binders, in the first binder's order,
            /// using the values' own equality and hash codes. A null collection from any binder
            /// clears the result, and the loop stops once nothing remains.
            /// </summary>
            public IEnumerable GetStandardValues()
            {
                List<object> list = new List<object>();
                bool initial = true;
                foreach (IDatabinder binder in m_innerBinders)
                {
                    if (binder.GetStandardValues() == null)
                    {
                        list.Clear();
                        break;
                    }
                    else if (initial)
                    {
                        list.AddRange(binder.GetStandardValues().Cast<object>());
                        initial = false;
                    }
                    else
                    {
                        HashSet<object> set = new HashSet<object>(binder.GetStandardValues().Cast<object>());
                        for (int i = list.Count - 1; i >= 0; i--)
                        {
                            if (!set.Contains(list[i]))
                            {
                                list.RemoveAt(i);
                            }
                        }
                    }

                    if (list.Count == 0)
                    {
                        break;
                    }
                }
                return list;
            }

            /// <summary>
            /// Returns the common value, or the sentinel when the inner values differ. With no
            /// inner binders the result is null.
            /// </summary>
            public object GetValue()
            {
                object value;
                IsValueUnambiguously(out value);
                return value;
            }

            /// <summary>
            /// Reads each inner value and compares it with the first using object.Equals. It
            /// returns false with the sentinel as soon as a value differs or an inner binder itself
            /// reports the sentinel, which lets nested multi binders pass ambiguity upward. For
            /// example, values 5 and 5 give 5 and true, while 5 and 6 give the sentinel and false.
            /// </summary>
            private bool IsValueUnambiguously(out object value)
            {
                value = null;
                bool initial = true;
                foreach (IDatabinder binder in m_innerBinders)
                {
                    object v = binder.GetValue();
                    if (v is ValueUnambiguouslyHolder)
                    {
                        value = v;
                        return false;
                    }
                    else if (initial)
                    {
                        value = v;
                        initial = false;
                    }
                    else if (!object.Equals(value, v))
                    {
                        value = ValueUnambiguouslyHolder.Instance;
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// The same value goes to every inner binder. Each inner binder decides for itself
            /// whether the value changed and whether a command is recorded.
            /// </summary>
            public virtual void SetValue(object value)
            {
                foreach (IDatabinder binder in m_innerBinders)
                {
                    binder.SetValue(value);
                }
            }

            /// <summary>
            /// Always returns default(T). This binder's services are reached through
            /// ServiceRegistry instead.
            /// </summary>
            public T GetBindingService<T>()
            {
                return default(T);
            }

            /// <summary>
            /// Returns the type shared by all inner binders. It returns null when any type differs,
            /// when the first binder reports null, or when there are no binders.
            /// </summary>
            public Type GetValueType()
            {
                Type type = null;
                bool initial = true;
                foreach (IDatabinder binder in m_innerBinders)
                {
                    if (initial)
                    {
                        type = binder.GetValueType();
                        if (type == null)
                        {
                            break;
                        }
                        initial = false;
                    }
                    else if (binder.GetValueType() != type)
                    {
                        type = null;
                        break;
                    }
                }
                return type;
            }

            public void Refresh()
            {
                foreach (IDatabinder binder in m_innerBinders)
                {
                    binder.Refresh();
                }
            }

            public virtual void SetDefaultValue()
            {
                foreach (IDatabinder binder in m_innerBinders)
                {
                    binder.SetDefaultValue();
                }
            }
        }

        /// <summary>
        /// Binds one property descriptor on one component. The constructor picks a converter,
        /// subscribes to the component's change notification, and fills the binder's registry with
        /// services found from the descriptor's editor types and attributes. Writes go through an
        /// undo command when a command stack can be found, and ValueUpdated is raised after every
        /// effective change.
        /// </summary>
        private class DatabinderProperty : IDatabinder
        {
            private readonly PropertyDescriptor m_property;
            private readonly TypeConverter m_converter;
            private readonly object m_component;
            private readonly ITypeDescriptorContext m_context;
            private readonly IEnumerable<IDatabindingEditor> m_editors;
            private readonly EmptyValueTextAttribute m_emptyValueTextAttribute;
            private readonly bool m_isPassword;

            public event Action<RefreshProperties> ValueUpdated;

            /// <summary>
            /// Initialised before the constructor body runs, so the type descriptor context built
            /// there can already hold it.
            /// </summary>
            private readonly IServiceRegistry m_serviceRegistry = Calvitro.Gui.Wpf.Controls.ServiceRegistry.Create();
            public IServiceRegistry ServiceRegistry
            {
                get
                {
                    return m_serviceRegistry;
                }
            }

            public DatabinderProperty(object component, PropertyDescriptor property)
            {
                IDatabindingServiceDrawValue drawValueService = null;
                IDatabindingFormatProvider formatProvider = null;
                IDatabindingServiceValidation validationService = null;
                IDatabindingServiceSubBindings subBindingsService = null;
                IDataBindingServiceCreateCommand dataBindungCreateCommandService = null;
                IDatabindingServiceBackgroundText backgroundTextService = null;

                m_property = property;
                m_converter = HandleTypeConverter(m_property.Attributes, m_property.Converter);
                m_component = component;

                // Only one notification source is used, so a component that implements both
                // interfaces is watched through INotifyPropertyChanged. Dispose follows the same
                // branch order, so it removes exactly the handler added here.
                if (m_component is INotifyPropertyChanged)
                {
                    (m_component as INotifyPropertyChanged).PropertyChanged += PropertyChanged;
                }
                else if (m_component is IChange)
                {
                    (m_component as IChange).Changed += ValueChanged;
                }

                // m_converter and m_context must be set before the editor loop, because
                // IsReadOnly, StandardValuesSupported and GetEditStyle below read them.
                m_context = new TypeDescriptorContext(m_component, property, m_serviceRegistry);
                List<IDatabindingEditor> editorList = new List<IDatabindingEditor>();

                foreach (Type editorType in TypeEditorHelper.GetEditorTypes<ITypeEditor>(property, component))
                {
                    if (TypeEditorHelper.CreateEditorInstance(editorType, property.PropertyType) is ITypeEditor editorInstance)
                    {
                        EditorEditStyle editorEditStyle = editorInstance.GetEditStyle(m_context, IsReadOnly);
                        // Editors with other edit styles are not listed. A drop-down editor is
                        // listed only when the converter offers no standard values of its own.
                        if ((editorEditStyle == EditorEditStyle.DropDown && StandardValuesSupported == false) || editorEditStyle == EditorEditStyle.Modal)
                        {
                            editorList.Add(new EditorAdapter(editorInstance, this));
                        }

                        // An editor can also supply formatting. The first editor that does wins
                        // over any DatabindingFormatAttribute handled later, because that branch
                        // checks formatProvider for null.
                        if (formatProvider == null && editorInstance is IDatabindingFormatProvider provider)
                        {
                            formatProvider = provider;
                        }
                    }
                }
                m_editors = editorList;

                // Only the first draw service that reports support for this context is used. The
                // callback captures that instance and the context.
                foreach (Type drawService in TypeEditorHelper.GetEditorTypes<ITypeDrawService>(property, component))
                {
                    if((TypeEditorHelper.CreateEditorInstance(drawService, property.PropertyType) is ITypeDrawService drawServiceInstance) &&
                        drawValueService == null && drawServiceInstance.DrawValueSupported(m_context))
                    {
                        drawValueService = new DatabindingServiceDrawValue((value,size)=>
                        {
                            return drawServiceInstance.DrawValue(value, size, m_context);
                        });
                        break;
                    }
                }

                List<UIValidationAttribute> validationAttributes = new List<UIValidationAttribute>();
                // A single pass over the attributes. For the empty-value text, the format provider
                // and the background text, the first applicable attribute wins. Validation
                // attributes accumulate, and a CreateCommand attribute with Create false or a set
                // password attribute switches on its option.
                foreach (Attribute attribute in property.Attributes)
                {
                    if(attribute is EmptyValueTextAttribute && m_emptyValueTextAttribute == null)
                    {
                        m_emptyValueTextAttribute = attribute as EmptyValueTextAttribute;
                    }

                    if (attribute is DatabindingFormatAttribute && formatProvider == null)
                    {
                        Type t = (attribute as DatabindingFormatAttribute).DatabindingFormatProviderType;
                        if (t != null)
                        {
                            formatProvider = Activator.CreateInstance(t) as IDatabindingFormatProvider;
                        }
                    }

                    if (attribute is BackgroundTextServiceAttribute && backgroundTextService == null)
                    {
                        Type t = (attribute as BackgroundTextServiceAttribute).BackgroundServiceType;
                        if (t != null)
                        {
                            backgroundTextService = (Activator.CreateInstance(t) as IBackgroundTextServiceProvider)?.GetService(m_context);
                        }
                    }

                    if (attribute is UIValidationAttribute)
                    {
                        validationAttributes.Add(attribute as UIValidationAttribute);
                    }

                    if (attribute is CreateCommandAttribute && ((attribute as CreateCommandAttribute).Create == false))
                    {
                        // Registering this service makes SetValue skip command stacks and write
                        // directly.
                        dataBindungCreateCommandService = new DataBindingServiceCreateCommandNot();
                    }

                    if(attribute is PasswordPropertyTextAttribute && (attribute as PasswordPropertyTextAttribute).Password)
                    {
                        m_isPassword = true;
                    }
                }

                if(validationAttributes.Count > 0)
                {
                    // GetValue is passed as a callback, so each validation reads the current
                    // property value rather than the value at construction.
                    validationService = new DatabindingServiceValidation(validationAttributes, GetValue, m_context);
                }

                // The service is registered only when the converter supports sub-properties now.
                // Its callback checks that again and also needs a non-null value with at least one
                // sub-property, because the value can change after construction.
                if (m_converter.GetPropertiesSupported(m_context))
                {
                    subBindingsService = new DatabindingServiceSubBindings(()=>
                    {
                        return m_converter.GetPropertiesSupported(m_context) && GetValue() is object value && m_converter.GetProperties(m_context, value, new Attribute[0]).Count > 0;
                    },
                    GetSubBindings, (m_converter as IExpandableDefaultExpandedConverter)?.StartExpanded ?? false);
                }

                // A background text from an attribute takes precedence over one offered by the
                // converter.
                if(m_converter is IBackgroundTextServiceProvider && backgroundTextService == null)
                {
                    backgroundTextService = (m_converter as IBackgroundTextServiceProvider).GetService(m_context);
                }
                
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, drawValueService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, formatProvider);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, validationService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, subBindingsService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, dataBindungCreateCommandService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, backgroundTextService);
            }

            /// <summary>
            /// Lazily yields one property-grid binder per sub-property of the current value, each
            /// bound to the value object itself. For value-type values, the nested binder gets a
            /// ProxyPropertyDescriptor built from the sub-property and the boxed value instead of
            /// the raw descriptor. Label, category, description and unit still come from the
            /// original sub-property.
            /// </summary>
            private IEnumerable<IPropertyGridPropertyBinder> GetSubBindings()
            {
                // GetValue runs when the sequence is enumerated, not when GetSubBindings is
                // called, so a stored sequence sees later values.
                if (GetValue() is object value)
                {
                    foreach (PropertyDescriptor subProperty in m_converter.GetProperties(m_context, value, new Attribute[0]))
                    {
                        PropertyDescriptor propertyToUse = subProperty;
                        if (value.GetType().IsValueType)
                        {
                            propertyToUse = new ProxyPropertyDescriptor(subProperty, value, string.Empty, string.Empty, string.Empty, true, null);
                        }
                        yield return PropertyGridPropertyBinder.Create(subProperty.DisplayName, subProperty.Category, subProperty.Description, PropertyDescriptionHelper.GetUnitName(subProperty, value), Databinder.FromProperty(value, propertyToUse));
                    }
                }
            }

            /// <summary>
            /// Must be called to detach from the component. Otherwise the component's event keeps
            /// this binder reachable and its handlers running.
            /// </summary>
            public void Dispose()
            {
                if (m_component is INotifyPropertyChanged)
                {
                    (m_component as INotifyPropertyChanged).PropertyChanged -= PropertyChanged;
                }
                else if (m_component is IChange)
                {
                    (m_component as IChange).Changed -= ValueChanged;
                }
            }

            private void ValueChanged(object sender)
            {
                OnValueUpdated();
            }

            /// <summary>
            /// Only changes to the bound property are forwarded, and other property names are
            /// ignored. IChange notifications, by contrast, are forwarded for any change.
            /// </summary>
            private void PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == m_property.Name)
                {
                    OnValueUpdated();
                }
            }

            /// <summary>
            /// Without an explicit value, the refresh mode comes from the descriptor's
            /// RefreshProperties attributes.
            /// </summary>
            private void OnValueUpdated(RefreshProperties? refresh = null)
            {
                ValueUpdated?.Invoke(refresh ?? GetRefresh());
            }

            /// <summary>
            /// Keeps the largest RefreshProperties value found by numeric comparison and returns as
            /// soon as All is reached. With no such attribute the result is None.
            /// </summary>
            private RefreshProperties GetRefresh()
            {
                RefreshProperties r = RefreshProperties.None;
                foreach (Attribute attribute in m_property.Attributes)
                {
                    if (attribute is RefreshPropertiesAttribute)
                    {
                        RefreshProperties t = (attribute as RefreshPropertiesAttribute).RefreshProperties;
                        if (t > r)
                        {
                            r = t;
                        }
                        if (r == RefreshProperties.All)
                        {
                            return r;
                        }
                    }
                }
                return r;
            }

            public bool IsReadOnly
            {
                get
                {
                    return m_property.IsReadOnly;
                }
            }

            /// <summary>
            /// Goes through the substituted converter from HandleTypeConverter, so enum display
            /// names and translation apply to the listed values.
            /// </summary>
            public IEnumerable GetStandardValues()
            {
                return m_converter.GetStandardValues(m_context);
            }

            /// <summary>
            /// Formats with the UI culture. For password properties the text is replaced by the
            /// same number of bullet characters, so "abc" becomes three bullets. A null conversion
            /// result stays null.
            /// </summary>
            public string ConvertToString(object value)
            {
                string text = m_converter.ConvertTo(m_context, CultureInfo.CurrentUICulture, value, typeof(string)) as string;
                if(m_isPassword && text != null)
                {
                    text = new string('●', text.Length);
                }
                return text;
            }

            /// <summary>
            /// Text is ignored when the converter cannot read strings. When conversion throws and
            /// the property is float, int or double, or a nullable form of these, the text is
            /// evaluated with the matching Parser3 parser and the result is converted again. If
            /// that also fails, the first exception is rethrown. The converted value then goes
            /// through SetValue, with its read-only, equality and command handling.
            /// </summary>
            public void SetFromString(string text)
            {
                if (m_converter.CanConvertFrom(m_context,typeof(string)))
                {
                    object value = null;
                    try
                    {
                        value = m_converter.ConvertFrom(m_context, CultureInfo.CurrentUICulture, text);
                    }
                    catch (Exception e)
                    {
                        Parser parser = null;
                        // These checks test different types, so at most one parser is chosen.
                        // Other property types get no retry.
                        if(m_property.PropertyType == typeof(float) || m_property.PropertyType == typeof(float?))
                        {
                            parser = new Parser3.ParserFloat();
                        }
                        if(m_property.PropertyType == typeof(int) || m_property.PropertyType == typeof(int?))
                        {
                            parser = new Parser3.ParserInt();
                        }
                        if(m_property.PropertyType == typeof(double) || m_property.PropertyType == typeof(double?))
                        {
                            parser = new Parser3.ParserDouble();
                        }

                        bool failed = true;
                        if(parser != null)
                        {
                            try
                            {
                                IExpressionExecuter executer = Parser3.ExpressionExecuter.Create();
                                object solved = parser.Solve(text, executer);
                                // The executer reports evaluation errors through its Exception
                                // property rather than by throwing, so it is checked before the
                                // result is used.
                                if (executer.Exception == null)
                                {
                                    text = solved?.ToString();
                                    // The solved value is converted back through its text form, so
                                    // the converter produces the property's own type. This retry
                                    // uses CurrentCulture.
                                    value = m_converter.ConvertFrom(m_context, CultureInfo.CurrentCulture, text);
                                    failed = false;
                                }
                            }
                            catch
                            { }
                        }

                        // failed stays true when no parser applies, when the evaluation reported
                        // an error, or when any step threw.
                        if (failed)
                        {
                            throw e;
                        }
                    }
                    SetValue(value);
                }
            }

            /// <summary>
            /// Reads straight from the descriptor on every call. Caching is added only by the
            /// WithCaching wrapper.
            /// </summary>
            public object GetValue()
            {
                return m_property.GetValue(m_component);
            }

            /// <summary>
            /// Nothing happens when the property is read-only or the new value equals the current
            /// one under object.Equals. Otherwise the value is set through a command on the first
            /// stack found, with the per-component provider asked before the general stack service.
            /// The value is set directly when no stack is found or command creation is switched
            /// off. ValueUpdated is raised on both paths, even for components without change
            /// notification.
            /// </summary>
            public void SetValue(object value)
            {
                if (!IsReadOnly)
                {
                    object oldValue = GetValue();
                    if (object.Equals(oldValue, value) == false)
                    {
                        ICommandStack commandStack = null;
                        // A missing create-command service counts as true, so commands are created
                        // unless a service explicitly returns false.
                        if (m_serviceRegistry?.GetService<IDataBindingServiceCreateCommand>()?.GetCreateCommand() ?? true)
                        {
                            commandStack = m_serviceRegistry?.GetService<ICommandStackProvider>()?.GetCommandStack(m_component);
                            if (commandStack == null)
                            {
                                commandStack = m_serviceRegistry?.GetService<ICommandStackService>()?.GetCommandStack();
                            }
                        }
                        if (commandStack != null)
                        {
                            // The command keeps both values, so undo restores oldValue. Its name
                            // is a translated label followed by this binder's display text from
                            // ToString. DoAndAddCommand performs the set.
                            commandStack.DoAndAddCommand(new CommandSetValue<object>(GlobalTranslatorService.Translate("Eigenschaft ändern", "", "de") + ": " + ToString(), value, oldValue, (v) => { m_property.SetValue(m_component, v); }));
                            OnValueUpdated();
                        }
                        else
                        {
                            m_property.SetValue(m_component, value);
                            OnValueUpdated();
                        }
                    }
                }
            }

            /// <summary>
            /// The attribute decides the text from the context and the current value. Without the
            /// attribute the empty-value text is empty.
            /// </summary>
            public string GetEmptyValueText()
            {
                if (m_emptyValueTextAttribute != null)
                {
                    return m_emptyValueTextAttribute.GetText(m_context, GetValue());
                }
                return string.Empty;
            }

            public bool StandardValuesSupported
            {
                get
                {
                    return m_converter.GetStandardValuesSupported(m_context);
                }
            }

            public bool StandardValuesExclusive
            {
                get
                {
                    return m_converter.GetStandardValuesExclusive(m_context);
                }
            }

            public IEnumerable<IDatabindingEditor> Editors
            {
                get
                {
                    return m_editors;
                }
            }

            /// <summary>
            /// Bridges a type editor to the editing UI. It gives the editor this binder's context,
            /// current value and registry, and writes results back through the binder's SetValue so
            /// that read-only checks and commands apply.
            /// </summary>
            private class EditorAdapter : IDatabindingEditor
            {
                private readonly DatabinderProperty m_binder;
                private readonly ITypeEditor m_typeEditor;

                public EditorAdapter(ITypeEditor typeEditor, DatabinderProperty binder)
                {
                    m_binder = binder;
                    m_typeEditor = typeEditor;
                }

                /// <summary>
                /// An editor's own button content wins. Otherwise a standard drop-down or modal
                /// image is chosen from its edit style, and any other style gives null.
                /// </summary>
                public UIElement ButtonContent(Size size, Brush foreground)
                {
                    UIElement element = m_typeEditor.GetCustomButtonContent(size, foreground);
                    if(element == null)
                    {
                        EditorEditStyle editorEditStyle = m_typeEditor.GetEditStyle(m_binder.m_context, m_binder.IsReadOnly);
                        if (editorEditStyle == EditorEditStyle.DropDown)
                        {
                            element = PropertyControl.CreateDropdownImage(size, foreground);
                        }
                        else if (editorEditStyle == EditorEditStyle.Modal)
                        {
                            element = PropertyControl.CreateModalImage(size, foreground);
                        }
                    }
                    return element;
                }

                public void EditValue()
                {
                    m_typeEditor.EditValue(m_binder.m_context, m_binder.GetValue(), (value) => { m_binder.SetValue(value); }, m_binder.IsReadOnly, m_binder.m_serviceRegistry);
                }
            }

            /// <summary>
            /// Returns the display name without its ordering number, which is used as the suffix of
            /// command names.
            /// </summary>
            public override string ToString()
            {
                return SortSuffixHelper.RemoveOrderNumber(m_property.DisplayName);
            }

            public Type GetValueType()
            {
                return m_property.PropertyType;
            }

            /// <summary>
            /// Forces a notification with None, ignoring the descriptor's refresh attributes.
            /// </summary>
            public void Refresh()
            {
                OnValueUpdated(RefreshProperties.None);
            }

            /// <summary>
            /// Uses the DefaultValueAttribute's value, or null when there is none. The usual
            /// SetValue rules apply, so a read-only property or an already equal value causes no
            /// change.
            /// </summary>
            public void SetDefaultValue()
            {
                if (m_property.GetFirstAttribute<DefaultValueAttribute>() is DefaultValueAttribute a)
                {
                    SetValue(a.Value);
                }
                else
                {
                    SetValue(null);
                }
            }
        }

        /// <summary>
        /// Singleton sentinel that stands for values that differ between bound components. Its
        /// private constructor keeps Instance the only object, and code detects it with a type
        /// test. ToString returns an empty string, so the sentinel shows as blank wherever it is
        /// formatted.
        /// </summary>
        private class ValueUnambiguouslyHolder
        {
            public static readonly object Instance = new ValueUnambiguouslyHolder();
            private ValueUnambiguouslyHolder()
            {

            }
            public override string ToString()
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Binds the same-named or paired properties on several components directly, without inner
        /// binders. Each pair keeps its own converter and context. Editors are those common to all
        /// pairs, while the first matching attribute of any pair supplies services shared by all.
        /// Writes are gathered per command stack so one undo reverts the write on every component
        /// sharing that stack, and notifications are suppressed while grouped commands run.
        /// </summary>
        private class DatabinderProperties : IDatabinder
        {
            public event Action<RefreshProperties> ValueUpdated;

            /// <summary>
            /// One bound pair, with its converter already passed through HandleTypeConverter and
            /// its own context on the shared registry.
            /// </summary>
            private class ComponentProperty
            {
                public readonly PropertyDescriptor Property;
                public readonly TypeConverter Converter;
                public readonly object Component;
                public readonly ITypeDescriptorContext Context;

                public ComponentProperty(object component, PropertyDescriptor propertyDerscriptor, TypeConverter converter, ITypeDescriptorContext context)
                {
                    Component = component;
                    Property = propertyDerscriptor;
                    Converter = converter;
                    Context = context;
                }

            }
            /// <summary>
            /// Set in the constructor before the editor loop, because IsReadOnly and
            /// StandardValuesSupported read it there.
            /// </summary>
            private IEnumerable<ComponentProperty> m_componentProperties;
            private readonly IEnumerable<IDatabindingEditor> m_editors;
            private readonly EmptyValueTextAttribute m_emptyValueTextAttribute;
            private readonly bool m_isPassword;

            /// <summary>
            /// True only while grouped commands execute in SetValueByCallback, so the component
            /// notifications they cause do not each raise ValueUpdated.
            /// </summary>
            private bool m_internalSet;

            private readonly IServiceRegistry m_serviceRegistry = Calvitro.Gui.Wpf.Controls.ServiceRegistry.Create();
            public IServiceRegistry ServiceRegistry
            {
                get
                {
                    return m_serviceRegistry;
                }
            }

            public DatabinderProperties(IEnumerable<ComponentPropertyPair> componentProperties)
            {
                IDatabindingServiceDrawValue drawValueService = null;
                IDatabindingFormatProvider formatProvider = null;
                IDatabindingServiceValidation validationService = null;
                IDataBindingServiceCreateCommand dataBindungCreateCommandService = null;
                IDatabindingServiceBackgroundText backgroundTextService = null;

                List<ComponentProperty> list = new List<ComponentProperty>();
                foreach (ComponentPropertyPair pair in componentProperties)
                {
                    // The contexts reference m_serviceRegistry, which the field initializer
                    // created before this body runs.
                    ComponentProperty instanceProperty = new ComponentProperty(pair.Component, pair.Property, HandleTypeConverter(pair.Property.Attributes, pair.Property.Converter), new TypeDescriptorContext(pair.Component, pair.Property, m_serviceRegistry));
                    list.Add(instanceProperty);

                    // As in DatabinderProperty, only one of the two notification interfaces is
                    // used per component.
                    if (instanceProperty.Component is INotifyPropertyChanged)
                    {
                        (instanceProperty.Component as INotifyPropertyChanged).PropertyChanged += PropertyChanged;
                    }
                    else if (instanceProperty.Component is IChange)
                    {
                        (instanceProperty.Component as IChange).Changed += ValueChanged;
                    }
                }
                m_componentProperties = list;

                // Holds pairs of editor type and property type. The first component fills the
                // list, and each later one removes pairs whose editor it does not offer or whose
                // property type differs. For example, an int property offering editors A and B
                // followed by an int property offering only B leaves B. A double property in
                // second place would leave nothing.
                List<Tuple<Type, Type>> editorList = new List<Tuple<Type, Type>>();
                bool initial = true;

                List<ValidationData> validationList = new List<ValidationData>();
                foreach (ComponentProperty cp in m_componentProperties)
                {
                    // Editors are gathered as types and instantiated after the loop, once the
                    // common set is known.
                    var editorTypes = TypeEditorHelper.GetEditorTypes<ITypeEditor>(cp.Property, cp.Component);
                    if (initial)
                    {
                        foreach (Type t in editorTypes)
                        {
                            editorList.Add(new Tuple<Type, Type>(t, cp.Property.PropertyType));
                        }
                    }
                    else
                    {
                        for (int i = editorList.Count - 1; i >= 0; i--)
                        {
                            if (editorTypes.Contains(editorList[i].Item1) == false || editorList[i].Item2 != cp.Property.PropertyType)
                            {
                                editorList.RemoveAt(i);
                            }
                        }
                    }

                    foreach (Type drawService in TypeEditorHelper.GetEditorTypes<ITypeDrawService>(cp.Property, cp.Component))
                    {
                        // Draw services are probed with a null context because no single
                        // component's context applies. The first supported service is used for all
                        // values.
                        if ((TypeEditorHelper.CreateEditorInstance(drawService, cp.Property.PropertyType) is ITypeDrawService drawServiceInstance) && 
                            (drawValueService == null) && drawServiceInstance.DrawValueSupported(null))
                        {
                            drawValueService = new DatabindingServiceDrawValue((value, size)=>
                            {
                                // Nothing is drawn for the ambiguity sentinel.
                                if (value is ValueUnambiguouslyHolder)
                                {
                                    return null;
                                }
                               return drawServiceInstance.DrawValue(value, size, null);
                            });
                        }
                    }

                    List<UIValidationAttribute> validationAttributes = new List<UIValidationAttribute>();
                    // DatabinderProperty's attribute rules apply across all components. The first
                    // empty-value text, format provider and background text found on any property
                    // win, and a CreateCommand false or a password attribute on any one property
                    // applies to the whole binder.
                    foreach (Attribute attribute in cp.Property.Attributes)
                    {
                        if (attribute is EmptyValueTextAttribute && m_emptyValueTextAttribute == null)
                        {
                            m_emptyValueTextAttribute = attribute as EmptyValueTextAttribute;
                        }

                        if (attribute is DatabindingFormatAttribute && formatProvider == null)
                        {
                            Type t = (attribute as DatabindingFormatAttribute).DatabindingFormatProviderType;
                            if (t != null)
                            {
                                formatProvider = Activator.CreateInstance(t) as IDatabindingFormatProvider;
                            }
                        }

                        if (attribute is BackgroundTextServiceAttribute && backgroundTextService == null)
                        {
                            Type t = (attribute as BackgroundTextServiceAttribute).BackgroundServiceType;
                            if (t != null)
                            {
                                backgroundTextService = (Activator.CreateInstance(t) as IBackgroundTextServiceProvider)?.GetService(cp.Context);
                            }
                        }

                        if (attribute is UIValidationAttribute)
                        {
                            validationAttributes.Add(attribute as UIValidationAttribute);
                        }

                        if (attribute is CreateCommandAttribute && ((attribute as CreateCommandAttribute).Create == false))
                        {
                            dataBindungCreateCommandService = new DataBindingServiceCreateCommandNot();
                        }

                        if (attribute is PasswordPropertyTextAttribute && (attribute as PasswordPropertyTextAttribute).Password)
                        {
                            m_isPassword = true;
                        }
                    }

                    if (validationAttributes.Count > 0)
                    {
                        // Validation attributes stay tied to their pair, so each is checked
                        // against that component's own value and context.
                        validationList.Add(new ValidationData(cp, validationAttributes));
                    }

                    if ((cp.Converter is IBackgroundTextServiceProvider) && (backgroundTextService == null))
                    {
                        backgroundTextService = (cp.Converter as IBackgroundTextServiceProvider).GetService(cp.Context);
                    }

                    initial = false;
                }

                // The validation service is built only when at least one property carries
                // validation attributes.
                if (validationList.Count > 0)
                {
                    validationService = new DataBindingServiceValidationMulti(validationList);
                }

                List<IDatabindingEditor> editors = new List<IDatabindingEditor>();
                foreach (Tuple<Type, Type> tuple in editorList)
                {
                    if (TypeEditorHelper.CreateEditorInstance(tuple.Item1, tuple.Item2) is ITypeEditor editorInstance)
                    {
                        // The edit style and the later editing use a null context, since no single
                        // component's context stands for all of them.
                        EditorEditStyle editorEditStyle = editorInstance.GetEditStyle(null , IsReadOnly);
                        if ((editorEditStyle == EditorEditStyle.DropDown && StandardValuesSupported == false) || editorEditStyle == EditorEditStyle.Modal)
                        {
                            editors.Add(new EditorAdapter(editorInstance, this));
                        }

                        if (formatProvider == null && editorInstance is IDatabindingFormatProvider provider)
                        {
                            formatProvider = provider;
                        }
                    }
                }
                m_editors = editors;

                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, drawValueService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, formatProvider);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, validationService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, dataBindungCreateCommandService);
                Calvitro.Gui.Wpf.Controls.ServiceRegistry.RegisterNullChecked(m_serviceRegistry, backgroundTextService);

                m_componentProperties = list;
            }

            /// <summary>
            /// Removes the handlers added in the constructor, following the same branch order for
            /// each component.
            /// </summary>
            public void Dispose()
            {
                foreach (ComponentProperty instanceProperty in m_componentProperties)
                {
                    if (instanceProperty.Component is INotifyPropertyChanged)
                    {
                        (instanceProperty.Component as INotifyPropertyChanged).PropertyChanged -= PropertyChanged;
                    }
                    else if (instanceProperty.Component is IChange)
                    {
                        (instanceProperty.Component as IChange).Changed -= ValueChanged;
                    }
                }
            }

            /// <summary>
            /// IChange gives no property name, so any change to a bound component raises
            /// ValueUpdated.
            /// </summary>
            private void ValueChanged(object sender)
            {
                OnValueUpdated();
            }

            /// <summary>
            /// Raises at most one notification per event, and only when both the sender and the
            /// property name match a bound pair.
            /// </summary>
            private void PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                foreach (ComponentProperty cp in m_componentProperties)
                {
                    if (object.Equals(sender, cp.Component) && (e.PropertyName == cp.Property.Name))
                    {
                        OnValueUpdated();
                        return;
                    }
                }
            }

            private void OnValueUpdated(RefreshProperties? refresh = null)
            {
                // Suppressed while grouped commands run. SetValueByCallback raises a single
                // notification afterwards.
                if (m_internalSet == false)
                {
                    ValueUpdated?.Invoke(refresh ?? GetRefresh());
                }
            }

            /// <summary>
            /// Same rule as in DatabinderProperty, applied over the attributes of every bound
            /// property: the largest value wins, with an early return on All.
            /// </summary>
            private RefreshProperties GetRefresh()
            {
                RefreshProperties r = RefreshProperties.None;
                foreach(ComponentProperty cp in m_componentProperties)
                {
                    foreach (Attribute attribute in cp.Property.Attributes)
                    {
                        if (attribute is RefreshPropertiesAttribute)
                        {
                            RefreshProperties t = (attribute as RefreshPropertiesAttribute).RefreshProperties;
                            if (t > r)
                            {
                                r = t;
                            }
                            if (r == RefreshProperties.All)
                            {
                                return r;
                            }
                        }
                    }
                }
                return r;
            }
            public IEnumerable<IDatabindingEditor> Editors
            {
                get
                {
                    return m_editors;
                }
            }

            /// <summary>
            /// Same bridge as DatabinderProperty's editor adapter, but the editor receives a null
            /// context and the merged value, which can be the sentinel. Its result is written to
            /// every component through the binder's SetValue.
            /// </summary>
            private class EditorAdapter : IDatabindingEditor
            {
                private readonly DatabinderProperties m_binder;
                private readonly ITypeEditor m_typeEditor;

                public EditorAdapter(ITypeEditor typeEditor, DatabinderProperties binder)
                {
                    m_binder = binder;
                    m_typeEditor = typeEditor;
                }

                public UIElement ButtonContent(Size size, Brush foreground)
                {
                    UIElement element = m_typeEditor.GetCustomButtonContent(size, foreground);
                    if (element == null)
                    {
                        EditorEditStyle editorEditStyle = m_typeEditor.GetEditStyle(null, m_binder.IsReadOnly);
                        if (editorEditStyle == EditorEditStyle.DropDown)
                        {
                            element = PropertyControl.CreateDropdownImage(size, foreground);
                        }
                        else if (editorEditStyle == EditorEditStyle.Modal)
                        {
                            element = PropertyControl.CreateModalImage(size, foreground);
                        }
                    }
                    return element;
                }

                public void EditValue()
                {
                    m_typeEditor.EditValue(null, m_binder.GetValue(), (value) => { m_binder.SetValue(value); }, m_binder.IsReadOnly, m_binder.m_serviceRegistry);
                }
            }

            /// <summary>
            /// Read-only when any bound property is read-only. With no pairs the result is false.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    foreach(ComponentProperty p in m_componentProperties)
                    {
                        if (p.Property.IsReadOnly)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// Any pair that restricts input to its standard values makes the whole binder
            /// exclusive. Pairs without a converter are skipped.
            /// </summary>
            public bool StandardValuesExclusive
            {
                get
                {
                    foreach(ComponentProperty p in m_componentProperties)
                    {
                        if (p.Converter != null && p.Converter.GetStandardValuesExclusive(p.Context))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// True only when every pair has a converter that supports standard values and at least
            /// one pair exists.
            /// </summary>
            public bool StandardValuesSupported
            {
                get
                {
                    bool found = false;
                    foreach (ComponentProperty p in m_componentProperties)
                    {
                        if (p.Converter != null && p.Converter.GetStandardValuesSupported(p.Context))
                        {
                            found = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return found;
                }
            }

            /// <summary>
            /// The sentinel shows as empty. Otherwise the first pair whose converter can write
            /// strings formats the value, with the same password masking as DatabinderProperty. An
            /// empty string results when no converter can.
            /// </summary>
            public string ConvertToString(object value)
            {
                if(value is ValueUnambiguouslyHolder)
                {
                    return string.Empty;
                }

                foreach (ComponentProperty p in m_componentProperties)
                {
                    if ((p.Converter != null) && (p.Converter.CanConvertTo(p.Context, typeof(string))))
                    {
                        string text = p.Converter.ConvertTo(p.Context, CultureInfo.CurrentUICulture, value, typeof(string)) as string;
                        if (m_isPassword && text != null)
                        {
                            text = new string('●', text.Length);
                        }
                        return text;
                    }
                }
                return string.Empty;
            }

            /// <summary>
            /// Reads every property directly and compares each value with the first using
            /// object.Equals. For example, 2, 2 and 2 give 2 and true, while 2 then 3 gives the
            /// sentinel and false, and later pairs are not read. With no pairs the value is null
            /// and the result is true.
            /// </summary>
            private bool IsValueUnambiguously(out object value)
            {
                value = null;
                bool initial = true;
                foreach (ComponentProperty cp in m_componentProperties)
                {
                    object v = cp.Property.GetValue(cp.Component);
                    if (initial)
                    {
                        value = v;
                        initial = false;
                    }
                    else if (!object.Equals(value, v))
                    {
                        value = ValueUnambiguouslyHolder.Instance;
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// The ambiguity text takes precedence over any empty-value attribute. Otherwise the
            /// attribute's text is computed with a null context and the merged value.
            /// </summary>
            public string GetEmptyValueText()
            {
                object value;
                if(!IsValueUnambiguously(out value))
                {
                    return GlobalTranslatorService.Translate("nicht eindeutig", "", "de");
                }

                if (m_emptyValueTextAttribute != null)
                {
                    return m_emptyValueTextAttribute.GetText(null, GetValue());
                }
                return string.Empty;
            }

            /// <summary>
            /// Intersects the standard values of all pairs, in the first pair's order. A pair whose
            /// converter is missing or does not support standard values clears the result.
            /// Membership uses Contains over the collection, so values compare with their default
            /// equality.
            /// </summary>
            public IEnumerable GetStandardValues()
            {
                List<object> list = new List<object>();
                bool initial = true;
                foreach (ComponentProperty p in m_componentProperties)
                {
                    if ((p.Converter != null) && (p.Converter.GetStandardValuesSupported(p.Context)))
                    {
                        TypeConverter.StandardValuesCollection values = p.Converter.GetStandardValues(p.Context);
                        if (initial)
                        {
                            foreach (object o in values)
                            {
                                list.Add(o);
                            }
                            initial = false;
                        }
                        else
                        {
                            for (int i = list.Count - 1; i >= 0; i--)
                            {
                                if (!values.Cast<object>().Contains(list[i]))
                                {
                                    list.RemoveAt(i);
                                }
                            }
                        }
                        if (list.Count == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        list.Clear();
                        break;
                    }
                }
                return list;
            }

            public object GetValue()
            {
                object value;
                // The boolean result is discarded, because the sentinel in value already signals
                // ambiguity.
                IsValueUnambiguously(out value);
                return value;
            }

            /// <summary>
            /// The sentinel is never written back, so an editor that returns the merged value
            /// unchanged while the components differ causes no change.
            /// </summary>
            public void SetValue(object value)
            {
                if (value is ValueUnambiguouslyHolder)
                {
                    return;
                }
                SetValueByCallback(delegate (ComponentProperty componentProperty, out object value1)
                {
                    value1 = value;
                    return true;
                });
            }

            /// <summary>
            /// Each pair converts the text with its own converter and the UI culture, so components
            /// of different types can each get a matching value. Pairs whose converter cannot read
            /// strings are skipped. An exception from a conversion leaves SetValueByCallback: pairs
            /// already set directly stay changed, and grouped commands are not run.
            /// </summary>
            public void SetFromString(string text)
            {
                SetValueByCallback(delegate (ComponentProperty componentProperty, out object value)
                {
                    if (componentProperty.Converter.CanConvertFrom(componentProperty.Context, typeof(string)))
                    {
                        value = componentProperty.Converter.ConvertFrom(componentProperty.Context, CultureInfo.CurrentUICulture, text);
                        return true;
                    }
                    value = null;
                    return false;
                });
            }

            /// <summary>
            /// Does nothing when any property is read-only. For each pair the callback supplies the
            /// new value, and pairs whose callback returns false or whose value is unchanged are
            /// skipped. Each changed pair gets a CommandSetValue, which runs immediately when no
            /// stack is found and is otherwise grouped by stack. Each group then runs once and is
            /// added to its stack, and one ValueUpdated follows if anything changed. For example,
            /// with three components where two share stack S and one has none, the third is set at
            /// once and S receives one CommandMulti of two commands.
            /// </summary>
            private void SetValueByCallback(TrygetValueCallback tryGetValueCallback)
            {
                if (!IsReadOnly)
                {
                    Dictionary<ICommandStack, List<ICommand>> dict = new Dictionary<ICommandStack, List<ICommand>>();
                    bool changed = false;
                    foreach (ComponentProperty instanceProperty in m_componentProperties)
                    {
                        object oldValue = instanceProperty.Property.GetValue(instanceProperty.Component);
                        if (tryGetValueCallback(instanceProperty, out object value) && object.Equals(oldValue, value) == false)
                        {
                            // The setter lambda captures this iteration's pair, so grouped
                            // commands that run later still write to the right component.
                            CommandSetValue<object> commandSetValue = new CommandSetValue<object>(GlobalTranslatorService.Translate("Eigenschaft ändern", "", "de") + ": " + ToString(), value, oldValue, (v) => { instanceProperty.Property.SetValue(instanceProperty.Component, v); });
                            ICommandStack commandStack = null;
                            // Same stack lookup as in DatabinderProperty, but done per component,
                            // so components can land on different stacks.
                            if (m_serviceRegistry?.GetService<IDataBindingServiceCreateCommand>()?.GetCreateCommand() ?? true)
                            {
                                commandStack = m_serviceRegistry?.GetService<ICommandStackProvider>()?.GetCommandStack(instanceProperty.Component);
                                if (commandStack == null)
                                {
                                    commandStack = m_serviceRegistry?.GetService<ICommandStackService>()?.GetCommandStack();
                                }
                            }
                            if (commandStack != null)
                            {
                                // Grouping by stack is what makes one undo revert the write on all
                                // components that share it.
                                dict.GetOrCreateAndAdd(commandStack, () => new List<ICommand>()).Add(commandSetValue);
                            }
                            else
                            {
                                // Components set here, outside m_internalSet, can still raise
                                // their own notifications before the final one.
                                commandSetValue.Do();
                            }

                            changed = true;
                        }
                    }

                    foreach(var kvp in dict)
                    {
                        ICommandStack commandStack = kvp.Key;
                        List<ICommand> list = kvp.Value;
                        ICommand command;
                        if (list.Count == 1)
                        {
                            command = list[0];
                        }
                        else
                        {
                            // A group of several commands takes the first command's name. All of
                            // them share the same translated label and display text anyway.
                            command = new CommandMulti(list[0].Name, list);
                        }
                        // The using block resets the flag even when Do throws, so notifications
                        // are not left suppressed.
                        m_internalSet = true;
                        using (new DisposeableByCallback(() => { m_internalSet = false; }))
                        {
                            command.Do();
                        }
                        if (commandStack != null)
                        {
                            // AddCommand is used rather than a do-and-add because the command
                            // already ran just above.
                            commandStack.AddCommand(command);
                        }
                    }
                   
                    if (changed)
                    {
                        OnValueUpdated();
                    }
                }
            }

            /// <summary>
            /// Returns the common property type, or null when the types differ or there are no
            /// pairs.
            /// </summary>
            public Type GetValueType()
            {
                Type type = null;
                bool initial = true;
                foreach (ComponentProperty p in m_componentProperties)
                {
                    if (initial)
                    {
                        type = p.Property.PropertyType;
                        initial = false;
                    }
                    else if (p.Property.PropertyType != type)
                    {
                        type = null;
                        break;
                    }
                }
                return type;
            }

            public void Refresh()
            {
                OnValueUpdated(RefreshProperties.None);
            }

            /// <summary>
            /// Each pair gets its own DefaultValueAttribute value, or null when it has none, so a
            /// single call can write different values to different components. Unchanged pairs are
            /// skipped.
            /// </summary>
            public void SetDefaultValue()
            {
                SetValueByCallback(delegate (ComponentProperty componentProperty, out object value1)
                {
                    if (componentProperty.Property.GetFirstAttribute<DefaultValueAttribute>() is DefaultValueAttribute dfa)
                    {
                        value1 = dfa.Value;
                    }
                    else
                    {
                        value1 = null;
                    }
                    return true;
                });
            }

            private delegate bool TrygetValueCallback(ComponentProperty componentProperty, out object value);

            /// <summary>
            /// Ties the validation attributes to the pair whose value and context they check.
            /// </summary>
            private class ValidationData
            {
                public readonly IEnumerable<UIValidationAttribute> ValidationAttributes;
                public readonly ComponentProperty InstanceProperty;

                public ValidationData(ComponentProperty componentProperty, IEnumerable<UIValidationAttribute> attributes)
                {
                    InstanceProperty = componentProperty;
                    ValidationAttributes = attributes;
                }
            }

            /// <summary>
            /// Validates each pair with its own current value and context, and merges all messages
            /// into one through DatabindingServiceValidation.CombineMessages.
            /// </summary>
            private class DataBindingServiceValidationMulti : IDatabindingServiceValidation
            {
                private readonly IEnumerable<ValidationData> m_collection;

                public DataBindingServiceValidationMulti(IEnumerable<ValidationData> collection)
                {
                    m_collection = collection;
                }

                public IValidationMessage Validate()
                {
                    return DatabindingServiceValidation.CombineMessages(GetMessages());
                }

                /// <summary>
                /// Lazy: values are read while CombineMessages enumerates, not when Validate
                /// starts.
                /// </summary>
                IEnumerable<IValidationMessage> GetMessages()
                {
                    foreach(ValidationData data in m_collection)
                    {
                        object value = data.InstanceProperty.Property.GetValue(data.InstanceProperty.Component);
                        foreach (UIValidationAttribute validationAttribute in data.ValidationAttributes)
                        {
                            foreach (IValidationMessage message in validationAttribute.Validate(value, data.InstanceProperty.Context))
                            {
                                yield return message;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wrapper that reports IsReadOnly as true and blocks SetValue, SetFromString and
        /// SetDefaultValue. Reads, editors, refresh and services come from the inner binder. Event
        /// subscriptions are passed straight to the inner binder.
        /// </summary>
        private class DatabinderReadonly : IDatabinder
        {
            public event Action<RefreshProperties> ValueUpdated
            {
                add
                {
                    m_innerBinder.ValueUpdated += value;
                }
                remove
                {
                    m_innerBinder.ValueUpdated -= value;
                }
            }

            protected readonly IDatabinder m_innerBinder;
            private readonly bool m_disposeInnerBinder;

            public DatabinderReadonly(IDatabinder innerBinder, bool disposeInnserBinder)
            {
                m_innerBinder = innerBinder;
                m_disposeInnerBinder = disposeInnserBinder;
            }

            public IEnumerable<IDatabindingEditor> Editors
            {
                get
                {
                    return m_innerBinder.Editors;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public bool StandardValuesExclusive
            {
                get
                {
                    return m_innerBinder.StandardValuesExclusive;
                }
            }

            public bool StandardValuesSupported
            {
                get
                {
                    return m_innerBinder.StandardValuesSupported;
                }
            }

            public IServiceRegistry ServiceRegistry
            {
                get
                {
                    return m_innerBinder.ServiceRegistry;
                }
            }
            
            public void SetFromString(string text)
            {
                // IsReadOnly is always true in this class, so this branch, like the same checks in
                // SetValue and SetDefaultValue, never forwards a write.
                if (!IsReadOnly)
                {
                    m_innerBinder.SetFromString(text);
                }
            }

            public string ConvertToString(object value)
            {
                return m_innerBinder.ConvertToString(value);
            }

            /// <summary>
            /// The event handlers live on the inner binder, so nothing is unsubscribed here.
            /// Ownership alone decides whether the inner binder is disposed.
            /// </summary>
            public void Dispose()
            {
                if (m_disposeInnerBinder)
                {
                    m_innerBinder.Dispose();
                }
            }

            public string GetEmptyValueText()
            {
                return m_innerBinder.GetEmptyValueText();
            }

            public IEnumerable GetStandardValues()
            {
                return m_innerBinder.GetStandardValues();
            }

            public object GetValue()
            {
                return m_innerBinder.GetValue();
            }

            public void SetValue(object value)
            {
                if (!IsReadOnly)
                {
                    m_innerBinder.SetValue(value);
                }
            }

            public T GetBindingService<T>() where T : class
            {
                return m_innerBinder.ServiceRegistry.GetService<T>();
            }

            public Type GetValueType()
            {
                return m_innerBinder.GetValueType();
            }

            public void Refresh()
            {
                m_innerBinder.Refresh();
            }

            public void SetDefaultValue()
            {
                if (!IsReadOnly)
                {
                    m_innerBinder.SetDefaultValue();
                }
            }
        }

        /// <summary>
        /// Registered when a property carries a CreateCommand attribute with Create false.
        /// Returning false makes the binders write values without a command stack.
        /// </summary>
        private class DataBindingServiceCreateCommandNot : IDataBindingServiceCreateCommand
        {
            public bool GetCreateCommand()
            {
                return false;
            }
        }

        /// <summary>
        /// Adapts a drawing callback to the drawing service. With a null callback, DrawValue
        /// returns null.
        /// </summary>
        private class DatabindingServiceDrawValue : IDatabindingServiceDrawValue
        {
            private readonly Func<object, Size, System.Windows.Media.Drawing> m_drawValueCallback;

            public DatabindingServiceDrawValue(Func<object, Size, System.Windows.Media.Drawing> drawValueCallback)
            {
                m_drawValueCallback = drawValueCallback;
            }

            public Drawing DrawValue(object value, Size size)
            {
                return m_drawValueCallback?.Invoke(value, size);
            }
        }

        /// <summary>
        /// Adapts the sub-binding callbacks to the service. A null support callback reports false,
        /// and a null bindings callback yields null.
        /// </summary>
        private class DatabindingServiceSubBindings : IDatabindingServiceSubBindings
        {
            private readonly Func<IEnumerable<IPropertyGridPropertyBinder>> m_getSubBindinsCallback;
            private readonly Func<bool> m_getSubBindinsSupportedCallback;
            private readonly bool m_startExpanded;

            public DatabindingServiceSubBindings(Func<bool> getSubBindinsSupportedCallback, Func<IEnumerable<IPropertyGridPropertyBinder>> getSubBindinsCallback, bool startExpanded)
            {
                m_getSubBindinsSupportedCallback = getSubBindinsSupportedCallback;
                m_getSubBindinsCallback = getSubBindinsCallback;
                m_startExpanded = startExpanded;
            }

            public bool GetSubBindingsSupported
            {
                get
                {
                    return m_getSubBindinsSupportedCallback?.Invoke() ?? false;
                }
            }

            public bool StartExpanded
            {
                get
                {
                    return m_startExpanded;
                }
            }

            public IEnumerable<IPropertyGridPropertyBinder> GetSubBindngs()
            {
                return m_getSubBindinsCallback?.Invoke();
            }
        }

        /// <summary>
        /// Validates one value, read through the callback on each Validate, against a fixed list of
        /// attributes, and merges the messages with CombineMessages.
        /// </summary>
        private class DatabindingServiceValidation : IDatabindingServiceValidation
        {
            private readonly IEnumerable<UIValidationAttribute> m_validationAttributes;
            private readonly Func<object> m_getValueCallback;
            private readonly ITypeDescriptorContext m_context;

            public DatabindingServiceValidation(IEnumerable<UIValidationAttribute> validationAttributes, Func<object> getValueCallback, ITypeDescriptorContext context)
            {
                m_validationAttributes = validationAttributes;
                m_getValueCallback = getValueCallback;
                m_context = context;
            }

            public IValidationMessage Validate()
            {
                return CombineMessages(GetMessages());
            }

            private IEnumerable<IValidationMessage> GetMessages()
            {
                // The value is read once per Validate, when enumeration starts, and is shared by
                // all attributes.
                object value = m_getValueCallback.Invoke();
                foreach (UIValidationAttribute validationAttribute in m_validationAttributes)
                {
                    foreach (IValidationMessage message in validationAttribute.Validate(value, m_context))
                    {
                        yield return message;
                    }
                }
            }

            /// <summary>
            /// Null messages and duplicates, matched by state and text, are dropped. Several
            /// messages are joined line by line, worst state first, skipping blank ones, and the
            /// state is taken from the worst message. Returns null when nothing remains.
            /// </summary>
            public static IValidationMessage CombineMessages(IEnumerable<IValidationMessage> messages)
            {
                List<IValidationMessage> list = new List<IValidationMessage>();
                MessageEqualityComparer comparer = new MessageEqualityComparer();

                foreach (IValidationMessage message in messages)
                {
                    // Equality comes from the comparer below, so two message objects with the same
                    // state and text count as one.
                    if ((message != null) && (!list.Contains(message, comparer)))
                    {
                        list.Add(message);
                    }
                }

                if (list.Count > 0)
                {
                    string text;
                    if (list.Count > 1)
                    {
                        // Sorts in descending order of the numeric State value. For example,
                        // states 1, 3 and 2 are ordered 3, 2, 1.
                        list.Sort((x, y) => { return ((int)y.State) - ((int)x.State); });

                        StringBuilder toolTipsb = new StringBuilder();
                        foreach (IValidationMessage message in list)
                        {
                            if (!string.IsNullOrWhiteSpace(message.Message))
                            {
                                if (toolTipsb.Length > 0)
                                {
                                    toolTipsb.AppendLine();
                                }
                                toolTipsb.Append(message.Message);
                            }
                        }
                        text = toolTipsb.ToString();
                    }
                    else
                    {
                        // A single message keeps its text unchanged, even when that text is blank.
                        text = list[0].Message;
                    }
                    return new ValidationMessage(list[0].State, text);
                }
                return null;
            }

            /// <summary>
            /// Equality and hash codes are computed from the same ordered items, state then text,
            /// so messages that are equal also hash equal.
            /// </summary>
            private class MessageEqualityComparer : IEqualityComparer<IValidationMessage>
            {
                public bool Equals(IValidationMessage x, IValidationMessage y)
                {
                    return EqualityHelper.ItemsEquals(EqualityItems(x), EqualityItems(y));
                }

                public int GetHashCode(IValidationMessage obj)
                {
                    return HashHelper.CombineHashcodesInOrder(EqualityItems(obj));
                }

                IEnumerable EqualityItems(IValidationMessage m)
                {
                    yield return m.State;
                    yield return m.Message;
                }
            }
        }
    }
}
