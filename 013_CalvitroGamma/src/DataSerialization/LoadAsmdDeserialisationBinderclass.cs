/*
 * Maps the type names recorded in a binary-serialized stream to local types and rebuilds the
 * delegates and reflection members stored in that stream. BindToType hands every name to
 * BindToTypeStatic. For assemblies whose simple name is AE-Gamma, AE-SiteMaster or MyList, that
 * method uses a fixed table to return the Serial* types, resolving generic element types
 * recursively. It redirects the framework's delegate and MemberInfo holder names to the nested
 * holder classes, and accepts any other type only when IstDatentyp allows it. The formatter builds
 * each holder from its SerializationInfo and then calls GetRealObject, which resolves delegate
 * types, target types and reflected types through the same BindToTypeStatic. Names of type
 * "AE.Messtechnik.Main" resolve to EventDummy, so stored event handlers become calls to empty
 * methods.
 */
using System;
using System.Runtime.Serialization;
using Calvitro.Gamma.SerializationData;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters;

namespace Calvitro.Gamma.DataSerialization
{
    class LoadAsmdDeserialisationBinderclass : SerializationBinder
    {
        /// <summary>
        /// Captures the text before the first comma of an assembly name, e.g. "AE-Gamma,
        /// Culture=neutral" gives "AE-Gamma". A name with no comma does not match and is handled by
        /// the else branch of BindToTypeStatic.
        /// </summary>
        static Regex m_regAssName = new Regex(@"^([^,]+),", RegexOptions.Compiled);
        /// <summary>
        /// Matches a closed generic name such as "AE.MyList`1[[AE.Messtechnik.Trace, AE-Gamma,
        /// ...]]". Group 1 is the element type name. Group 2 is everything after the first comma up
        /// to the last "]]", which is the element's assembly name.
        /// </summary>
        static Regex m_regMyList = new Regex(@"^AE\.MyList`1\[\[([^,]+),\s*(.*)\]\]", RegexOptions.Compiled);
        /// <summary>
        /// Matches a type nested in the generic list, such as
        /// "AE.MyList`1+MyListChangedEventHandler[[X, Asm]]". Group 1 is the nested name, which
        /// stands before the brackets. Groups 2 and 3 are the element type and its assembly.
        /// </summary>
        static Regex m_regMyListEventHandler = new Regex(@"^AE\.MyList`1\+([^\[]+)\[\[([^,]+),\s*(.*)\]\]", RegexOptions.Compiled);
        /// <summary>
        /// Same split as m_regMyList, but for the framework's generic List; the element may itself
        /// come from one of the mapped assemblies.
        /// </summary>
        static Regex m_regList = new Regex(@"^System.Collections.Generic.List`1\[\[([^,]+),\s*(.*)\]\]", RegexOptions.Compiled);

        #region EventDummies
        static class EventDummy
        {
            static void Datensatz_DatensatzAdded(SerialDatensatz datensatz)
            {}
            static void Datensatz_DatensatzDisposed(SerialDatensatz datensatz)
            { }
            static void Datensatz_IsVorlageChanged(SerialDatensatz datensatz)
            {}
            static void datensatz_TraceAdded(SerialDatensatz datensatz, SerialTrace trace)
            { }
            static void Datensatz_TraceAdded(SerialDatensatz datensatz, SerialTrace trace)
            {}
            static void datensatz_TraceDisposed(SerialDatensatz datensatz, SerialTrace trace)
            {}
            static void Datensatz_TraceDisposed(SerialDatensatz datensatz, SerialTrace trace)
            {}
            static void Dokument_DokumentAdded(SerialDokument dokument)
            {}
            static void Dokument_DokumentDisposed(SerialDokument dokument)
            {}
            static void Dokument_DokumentNameChanged(SerialDokument dokument)
            {}
            static void Marker_MarkerNameChanged(SerialMarker marker)
            {}
            static void Marker_MarkerOnOffChanged(object sender, EventArgs e)
            {}
            static void Trace_LimitAdded(SerialTrace trace, SerialLimit limit)
            {}
            static void Trace_LimitDisposed(SerialTrace trace, SerialLimit limit)
            { }
            static void trace_MarkerAdded(SerialTrace trace, SerialMarker marker)
            {}
            static void Trace_MarkerAdded(SerialTrace trace, SerialMarker marker)
            {}
            static void trace_MarkerDisposed(SerialTrace trace, SerialMarker marker)
            { }
            static void Trace_MarkerDisposed(SerialTrace trace, SerialMarker marker)
            { } 
            static void Trace_TraceIsVorlageChanged(SerialTrace trace)
            { }
            static void Trace_TraceMeasurementModeChanged(SerialTrace trace)
            {}
            static void Trace_TraceNameChanged(SerialTrace trace)
            {}
        }
        #endregion

        #region Holder Klassen
        /// <summary>
        /// Takes the place of System.DelegateSerializationHolder. The formatter creates it through
        /// the private ISerializable constructor and then calls GetRealObject to get the delegate
        /// that goes into the object graph.
        /// </summary>
        [Serializable()]
        internal sealed class DelegateSerializationHolder: IObjectReference, ISerializable
        {
            // Holds one entry of a chain of MulticastDelegates
            [Serializable()]
            internal class DelegateEntry
            {
                // Fields
                internal string type;
                internal string assembly;
                /// <summary>
                /// Either the target object itself or, as a string, the key of the entry in
                /// SerializationInfo that holds it; the constructor replaces such a key with the
                /// object.
                /// </summary>
                internal object target;
                internal string targetTypeAssembly;
                internal string targetTypeName;
                internal string methodName;
                /// <summary>
                /// Next entry of the chain; null ends it.
                /// </summary>
                internal DelegateEntry delegateEntry;

                // Methods/Constructors
                internal DelegateEntry(string type, string assembly,
                  object target, string targetTypeAssembly, string targetTypeName, string methodName)
                {
                    this.type = type;
                    this.assembly = assembly;
                    this.target = target;
                    this.targetTypeAssembly = targetTypeAssembly;
                    this.targetTypeName = targetTypeName;
                    this.methodName = methodName;
                }

                // Properties
                internal DelegateEntry Entry { set { delegateEntry = value; } get { return delegateEntry; } }
            }

            #region Private Data Members
            /// <summary>
            /// Head of the entry chain; GetRealObject turns each entry into one delegate.
            /// </summary>
            DelegateEntry m_delegateEntry;
            /// <summary>
            /// One MethodInfo per chain entry, in chain order; left null when the single-entry
            /// format was read or an entry was null, so GetDelegate then binds by method name.
            /// </summary>
            MethodInfo[] m_methods;
            #endregion

            // Methods
            DelegateSerializationHolder(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw new ArgumentNullException("info");
                bool isAPIdelegateTypeEncoding = true;
                // Reading "Delegate" fails for streams that store a single delegate as separate
                // flat fields; the catch reads that layout instead and skips the method array
                // below.
                try
                {
                    m_delegateEntry = (DelegateEntry)info.GetValue("Delegate", typeof(DelegateEntry));
                }
                catch
                {
                    m_delegateEntry = OldDelegateWireFormat(info, context);
                    isAPIdelegateTypeEncoding = false;
                }
                if (isAPIdelegateTypeEncoding)
                {
                    DelegateEntry d = m_delegateEntry;
                    int nSerialisierteDelegates = 0;
                    while (d != null)
                    {
                        if (d.target != null)
                        {
                            // A string target is taken as the name of another value in info;
                            // GetValue fetches the real target object by that name.
                            string r = d.target as String;
                            if (r != null)
                                d.target = info.GetValue((string)d.target, typeof(object));
                        }
                        nSerialisierteDelegates++;
                        d = d.delegateEntry;
                    }

                    // The stream stores the methods as "method0", "method1", ..., one per chain
                    // entry, so the count from the walk above sets the array length.
                    MethodInfo[] finalMethods = new MethodInfo[nSerialisierteDelegates];

                    int i = 0;
                    for (; i < nSerialisierteDelegates; i++)
                    {
                        string methodHolderName = "method" + i.ToString();
                        finalMethods[i] = (MethodInfo)info.GetValue(methodHolderName, typeof(MethodInfo));
                        // A null method stops the loop early, leaving i below the count.
                        if (finalMethods[i] == null)
                            break;
                    }

                    // Only a complete array is kept; otherwise m_methods stays null and every
                    // entry is bound by name.
                    if (i == nSerialisierteDelegates)
                        m_methods = finalMethods;
                }
            }
            /// <summary>
            /// The field argument is not used; each call throws the same SerializationException.
            /// </summary>
            void ThrowInsufficientState(string field)
            {
                throw new SerializationException("Serialization_InsufficientDeserializationState");
            }

            #region Wire format/Versioning code
            /// <summary>
            /// The entry built here has no successor, so the chain has exactly one delegate.
            /// </summary>
            DelegateEntry OldDelegateWireFormat(SerializationInfo info, StreamingContext context)
            {
                // Use the serialization info passed in to determine how to get the target object and string-based information
                // needed to construct a delegate - this allows us to create delegates that point to methods on previous
                // versions of objects which might have since changed (so long as the caller can provide us with the name
                // of the assembly in which the object resides).
                if (info == null)
                    throw new ArgumentNullException("info");
                string delegateType = info.GetString("DelegateType");
                string delegateAssem = info.GetString("DelegateAssembly");

                object target = info.GetValue("Target", typeof(object));
                string targetTypeAssembly = info.GetString("TargetTypeAssembly");
                string targetTypeName = info.GetString("TargetTypeName");
                string methodName = info.GetString("MethodName");
                return new DelegateEntry(delegateType, delegateAssem, target, targetTypeAssembly, targetTypeName, methodName);
            }
            [System.Security.SecurityCritical]
            Delegate GetDelegate(DelegateEntry de, int index)
            {
                Delegate d;
                try
                {
                    // Arguments are checked 
                    if (de.methodName == null || de.methodName.Length == 0)
                        ThrowInsufficientState("MethodName");
                    if (de.assembly == null || de.assembly.Length == 0)
                        ThrowInsufficientState("DelegateAssembly");
                    if (de.targetTypeName == null || de.targetTypeName.Length == 0)
                        ThrowInsufficientState("TargetTypeName");
                    
                    // Both names go through the binder, so stream names map to local types, e.g. a
                    // target type "AE.Messtechnik.Main" becomes EventDummy.
                    Type l_delegatetype = LoadAsmdDeserialisationBinderclass.BindToTypeStatic(de.assembly, de.type);

                    Type l_targetType = LoadAsmdDeserialisationBinderclass.BindToTypeStatic(de.targetTypeAssembly, de.targetTypeName);

                    if (m_methods != null)
                    { // Create a delegate from the MethodInfo

                        // A null target leaves nothing to check; CreateDelegate then binds the
                        // MethodInfo without an instance.
                        if (de.target != null)
                        {
                            // The transmitted object must be an instance of the target type.
                            if (!l_targetType.IsInstanceOfType(de.target))
                                throw new InvalidCastException();
                        }

                        object l_target = de.target;
                        d = Delegate.CreateDelegate(l_delegatetype, l_target, m_methods[index]);
                    }
                    else
                    { // for remoting compatiblity we support this

                        // The transmitted object must be an instance of the target type.
                        if (de.target != null)
                        {
                            if (!l_targetType.IsInstanceOfType(de.target))
                                throw new InvalidCastException();
                            // With a target, an instance method of that name on the target is
                            // bound; without one, the next branch binds a static method of that
                            // name on the target type.
                            d = Delegate.CreateDelegate(l_delegatetype, de.target, de.methodName);
                        }
                        else
                            d = Delegate.CreateDelegate(l_delegatetype, l_targetType, de.methodName);
                    }
                }
                catch (Exception e)
                {
                    // Every failure leaves as a SerializationException; other exceptions are
                    // wrapped with their message and kept as the inner exception.
                    if (e is SerializationException)
                        throw e;
                    throw new SerializationException(e.Message, e);
                }
                return d;
            }
            #endregion

            #region IObjectReference Members
            [System.Security.SecurityCritical]
            public object GetRealObject(StreamingContext context)
            {
                // Walk the chain of DelegateEntries and extract each delegate
                int delegateCount = 0;
                // Counts the chain so that each entry can be matched to its slot and method index.
                for (DelegateEntry d = m_delegateEntry; d != null; d = d.Entry)
                    delegateCount++;
                int lastDelegateIndex = delegateCount - 1;
                // A single entry gives the delegate directly, without Combine.
                if (delegateCount == 1)
                {
                    return GetDelegate(m_delegateEntry, 0);
                }
                else
                {
                    // With no entries, the array is empty and Combine returns null.
                    System.Object[] invocationList = new Object[delegateCount];
                    // Within each statement the slot is taken first and the method index from the
                    // new count. With 3 entries, lastDelegateIndex is 2: the head goes to slot 2
                    // with method 0, the second to slot 1 with method 1, the third to slot 0 with
                    // method 2. So method indexes follow the chain order, while the head is
                    // invoked last.
                    for (DelegateEntry d = m_delegateEntry; d != null; d = d.Entry)
                        invocationList[--delegateCount] = GetDelegate(d, lastDelegateIndex - delegateCount);
                    // Combine builds the multicast delegate in array order.
                    return Delegate.Combine(Array.ConvertAll(invocationList, o => (Delegate)o));
                }
            }
            #endregion

            #region ISerializable Members
            [System.Security.SecurityCritical]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Custom serialization for this object is not supported because an instance of this class only lives
                // during deserialization.
                throw new NotSupportedException("NotSupported_DelegateSerHolderSerial");
            }
            #endregion
        }

        /// <summary>
        /// Takes the place of System.Reflection.MemberInfoSerializationHolder; GetRealObject
        /// returns the FieldInfo, PropertyInfo, ConstructorInfo or MethodInfo looked up on the
        /// bound type.
        /// </summary>
        [Serializable()]
        internal class MemberInfoSerializationHolder : ISerializable, IObjectReference
        {
            string m_memberName;       // MemberInfo.Name
            Type m_reflectedType;   // Class MemberInfo was obtained through
            string m_signature;      // Provides names of types in for member arguments or fields
            string m_signature2;
            MemberTypes m_memberType; // Who we will invoke accessor function on (of m_reflectedType)
            /// <summary>
            /// Kept so that GetRealObject can read "GenericArguments" later.
            /// </summary>
            SerializationInfo m_info;   // Serialization info for this object

            internal MemberInfoSerializationHolder(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw new ArgumentNullException("info");
                // Both names are required; the assembly name is needed because BindToTypeStatic
                // decides on it first.
                string assemblyName = info.GetString("AssemblyName");
                string l_reflectedTypeName = info.GetString("ClassName");
                if (assemblyName == null || l_reflectedTypeName == null)
                    throw new SerializationException("Serialization_InsufficientState");

                m_memberType = (MemberTypes)info.GetInt32("MemberType");
                if (m_memberType != MemberTypes.Event)
                {
                    m_reflectedType = LoadAsmdDeserialisationBinderclass.BindToTypeStatic(assemblyName, l_reflectedTypeName);
                }

                // Signature is compared with the ToString of each candidate when a name has
                // several members.
                m_memberName = info.GetString("Name");
                m_signature = info.GetString("Signature");

                // Save for ISerializable method later since calling GetValue on an
                // incompletely read object during deserialization will fail
                m_info = info;
            }

            [System.Security.SecurityCritical]
            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                throw new NotSupportedException();
            }

            [System.Security.SecurityCritical]
            public virtual object GetRealObject(StreamingContext context)
            {
                // Zero means no member type was read; GetRealObject cannot look anything up
                // without all three values.
                if (m_memberName == null || m_reflectedType == null || m_memberType == (MemberTypes)0)
                    throw new SerializationException("Serialization_InsufficientState");

                // Covers static and instance members of any visibility, so private static members
                // such as those of EventDummy are found.
                BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.OptionalParamBinding;
                switch (m_memberType)
                {
                    case MemberTypes.Field:
                        FieldInfo[] l_fieldinfo = m_reflectedType.GetMember(m_memberName, MemberTypes.Field, bindingFlags) as FieldInfo[];
                        if (l_fieldinfo.Length == 0)
                            throw new SerializationException("Serialization_UnknownMember");
                        return l_fieldinfo[0];
                    case MemberTypes.Event:
                        EventInfo[] l_eventinfo = m_reflectedType.GetMember(m_memberName, MemberTypes.Event, bindingFlags) as EventInfo[];
                        if (l_eventinfo.Length == 0)
                            throw new SerializationException("Serialization_UnknownMember");
                        return l_eventinfo[0];
                    // One match is returned as is; several matches, such as overloaded indexers,
                    // are told apart by comparing their ToString with the stored signature; no
                    // match throws.
                    case MemberTypes.Property:
                        PropertyInfo[] l_properyinfo = m_reflectedType.GetMember(m_memberName, MemberTypes.Property, bindingFlags) as PropertyInfo[];
                        if (l_properyinfo.Length == 0)
                            throw new SerializationException("Serialization_UnknownMember");
                        else if (l_properyinfo.Length == 1)
                            return l_properyinfo[0];
                        else if (l_properyinfo.Length > 1)
                        {
                            for (int i = 0; i < l_properyinfo.Length; i++)
                            {
                                if (l_properyinfo[i].ToString().Equals(m_signature))
                                {
                                    return l_properyinfo[i];
                                }
                            }
                        }
                        throw new SerializationException("Serialization_UnknownMember, m_memberName");
                    case MemberTypes.Constructor:
                        // A signature is required here even when the type has only one
                        // constructor.
                        if (m_signature == null)
                            throw new SerializationException("Serialization_NullSignature");

                        ConstructorInfo[] l_constructorinfo = m_reflectedType.GetMember(m_memberName, MemberTypes.Constructor, bindingFlags) as ConstructorInfo[];
                        if (l_constructorinfo.Length == 1)
                            return l_constructorinfo[0];
                        else if (l_constructorinfo.Length > 1)
                        {
                            for (int i = 0; i < l_constructorinfo.Length; i++)
                            {
                                if (l_constructorinfo[i].ToString().Equals(m_signature))
                                    return l_constructorinfo[i];
                            }
                        }
                        throw new SerializationException("Serialization_UnknownMember, m_memberName");

                    case MemberTypes.Method:
                        MethodInfo l_methodinfo = null;
                        if (m_signature == null)
                            throw new SerializationException("Serialization_NullSignature");
                        // Read here rather than in the constructor; it is null when no generic
                        // arguments were stored.
                        Type[] l_genericarguments = m_info.GetValue("GenericArguments", typeof(Type[])) as Type[];
                        MethodInfo[] methods = m_reflectedType.GetMember(m_memberName, MemberTypes.Method, bindingFlags) as MethodInfo[];
                        // A single candidate is taken without checking the signature; several are
                        // compared first directly and then, for generic methods with the right
                        // argument count, after instantiating them.
                        if (methods.Length == 1)
                            l_methodinfo = methods[0];
                        else if (methods.Length > 1)
                        {
                            for (int i = 0; i < methods.Length; i++)
                            {
                                if (methods[i].ToString().Equals(m_signature))
                                {
                                    l_methodinfo = methods[i];
                                    break;
                                }
                                else if (l_genericarguments != null && methods[i].IsGenericMethod)
                                {
                                    // In the generic case m_signature is the name of the method instantiated
                                    // with MakeGenericMethod, so the method definition is instantiated with the
                                    // serialized generic arguments and compared with m_signature.
                                    if (methods[i].GetGenericArguments().Length == l_genericarguments.Length)
                                    {
                                        MethodInfo temp = methods[i].MakeGenericMethod(l_genericarguments);
                                        if (temp.ToString().Equals(m_signature))
                                        {
                                            l_methodinfo = temp;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Null when nothing matched; a closed or non-generic method is returned as
                        // is; an open definition is returned open without arguments, null when its
                        // first stored argument is null, and otherwise instantiated with the
                        // stored arguments.
                        if (l_methodinfo == null)
                            return null;
                        else if (!l_methodinfo.IsGenericMethodDefinition)
                            return l_methodinfo;
                        else if (l_genericarguments == null)
                            return l_methodinfo;
                        else if (l_genericarguments[0] == null) // The Type parameter is required in order to call MakeGenericMethod
                            return null;
                        else
                            return l_methodinfo.MakeGenericMethod(l_genericarguments);

                    default:
                        throw new ArgumentException("Serialization_MemberTypeNotRecognized");
                }
            }
        }
        #endregion
        #region Methoden

        /// <summary>
        /// Called by the formatter for each type name in the stream; the static form lets the
        /// holder classes resolve names the same way.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return BindToTypeStatic(assemblyName, typeName);
        }

        /// <summary>
        /// Every name must resolve to an exception-free result here; unknown names throw rather
        /// than return null, which stops deserialization.
        /// </summary>
        static Type BindToTypeStatic(string assemblyName, string typeName)
        {
            // Checked before the assembly test, so this name resolves to EventDummy whatever
            // assembly it comes from.
            if (typeName == "AE.Messtechnik.Main")
                return typeof(EventDummy);

            Match l_match = m_regAssName.Match(assemblyName);
            
            // Only these three simple names use the table below; e.g. "MyList, Culture=neutral"
            // yields "MyList".
            if (l_match.Success && (l_match.Groups[1].Value == "AE-Gamma" || l_match.Groups[1].Value == "AE-SiteMaster" || l_match.Groups[1].Value == "MyList"))
            {
                // Resolves the element type recursively: an element "AE.Messtechnik.Trace" with
                // assembly "AE-Gamma, ..." gives SerialTrace, so the result is
                // SerialMyList<SerialTrace>.
                Match matchMyLIst = m_regMyList.Match(typeName);
                if (matchMyLIst.Success)
                {
                    Type l_inner = BindToTypeStatic(matchMyLIst.Groups[2].Value, matchMyLIst.Groups[1].Value);
                    return typeof(SerialMyList<>).MakeGenericType(l_inner);
                }

                Match matchMyListEventHandler = m_regMyListEventHandler.Match(typeName);
                if (matchMyListEventHandler.Success)
                {
                    // The element type is resolved for every nested name, but only the generic
                    // handlers below use it.
                    Type l_inner = BindToTypeStatic(matchMyListEventHandler.Groups[3].Value, matchMyListEventHandler.Groups[2].Value);
                    switch (matchMyListEventHandler.Groups[1].Value)
                    {
                        case ("ChangedEventHandler"):
                            return typeof(SerialChangedEventBasisClass.ChangedEventHandler);
                        case ("ChangedFieldEventHandler"):
                            return typeof(SerialChangedEventBasisClass.ChangedFieldEventHandler);
                        case ("ItemFieldChangedEventHandler"):
                            return typeof(SerialMyList<>.ItemFieldChangedEventHandler).MakeGenericType(l_inner);
                        case ("ItemValueChangedEventHandler"):
                            return typeof(SerialMyList<>.ItemValueChangedEventHandler).MakeGenericType(l_inner);
                        case ("MyListChangedEventHandler"):
                            return typeof(SerialMyList<>.MyListChangedEventHandler).MakeGenericType(l_inner);
                        case ("MyListClearedEventHandler"):
                            return typeof(SerialMyList<>.MyListClearedEventHandler).MakeGenericType(l_inner);
                        default:
                            // Any nested name not listed above stops the load.
                            throw new Exception("MyList Eventhandler vergessen");
                    }
                }
                // Fixed map from stored names to local Serial* types; a stored name with no case
                // here throws below, so each new stored type needs its own case.
                switch (typeName)
                {

                    case ("AE.Messtechnik.Dokument"):
                        return typeof(SerialDokument);
                    case ("AE.ChangedEventBasisClass"):
                        return typeof(SerialChangedEventBasisClass);

                    case ("AE.Messtechnik.Datensatz"):
                        return typeof(SerialDatensatz);


                    case ("AE.Messtechnik.DoubleRef"):
                        return typeof(SerialDoubleRef);


                    case ("AE.Messtechnik.DTFWindowingModes"):
                        return typeof(SerialDTFWindowingModes);

                    case ("AE.Messtechnik.ImageInfo"):
                        return typeof(SerialImageInfo);

                    case ("AE.Messtechnik.Limit"):
                        return typeof(SerialLimit);

                    case ("AE.Messtechnik.Marker"):
                        return typeof(SerialMarker);

                    case ("AE.Messtechnik.MarkerOTDR"):
                        return typeof(SerialMarkerOTDR);
                    case ("AE.Messtechnik.MarkerOTDRDelta"):
                        return typeof(SerialMarkerOTDRDelta);
                    case ("AE.Messtechnik.MarkerOTDRNonReflectionFix"):
                        return typeof(SerialMarkerOTDRNonReflectionFix);
                    case ("AE.Messtechnik.MarkerOTDRNonReflectionVariabel"):
                        return typeof(SerialMarkerOTDRNonReflectionVariabel);
                    case ("AE.Messtechnik.MarkerOTDRReflection"):
                        return typeof(SerialMarkerOTDRReflection);


                    case ("AE.Messtechnik.MeasurementMode"):
                        return typeof(SerialMeasurementMode);
                    case ("AE.Messtechnik.MeasurementModes"):
                        return typeof(SerialMeasurementModes);
                    case ("AE.Messtechnik.MeasurementModeOTDR"):
                        return typeof(SerialMeasurementModeOTDR);

                    case ("AE.Messtechnik.MeasurementMode+MeasurementModeDaten"):
                        return typeof(SerialMeasurementMode.SerialMeasurementModeDaten);

                    case ("AE.Messtechnik.Trace"):
                        return typeof(SerialTrace);

                    case ("AE.Messtechnik.TraceAnlyzer"):
                        return typeof(SerialTraceAnlyzer);

                    case ("AE.Messtechnik.TraceDistanceToPIM"):
                        return typeof(SerialTraceDistanceToPIM);

                    case ("AE.Messtechnik.TraceOTDR"):
                        return typeof(SerialTraceOTDR);

                    case ("AE.Messtechnik.TracePIMFrequency"):
                        return typeof(SerialTracePIMFrequency);

                    case ("AE.Messtechnik.TraceSweepPIM"):
                        return typeof(SerialTraceSweepPIM);

                    case ("AE.Math2D.Vektor2D"):
                        return typeof(SerialVektor2D);

                    case ("AE.Messtechnik.WertRefenenzMarker"):
                        return typeof(SerialWertReferenzMarker);

                    case ("AE.Messtechnik.Main"):
                        return typeof(EventDummy);

                    case ("AE.ChangedEventBasisClass+ChangedEventHandler"):
                        return typeof(SerialChangedEventBasisClass.ChangedEventHandler);

                    case ("AE.ChangedEventBasisClass+ChangedFieldEventHandler"):
                        return typeof(SerialChangedEventBasisClass.ChangedFieldEventHandler);

                    case ("AE.Messtechnik.Datensatz+TraceEventhandler"):
                        return typeof(SerialDatensatz.TraceEventhandler);

                    case ("AE.Messtechnik.MeasurementMode+MessungUmrechnen"):
                        return typeof(SerialMeasurementMode.MessungUmrechnen);

                    case ("AE.Messtechnik.MarkerOTDRDelta+DeltaMethod"):
                        return typeof(SerialMarkerOTDRDelta.SerialDeltaMethod);

                    case ("AE.Messtechnik.PIMFrequencyOrder"):
                        return typeof(SerialPIMFrequencyOrder);

                    default:
                        // Reached for any name from the three assemblies that has no case above.
                        throw new NotImplementedException("Typ wurde vergessen");

                }
            }
            else
            {
                
                // Names from other assemblies: first the generic List, whose element type is
                // resolved recursively and may come from the mapped assemblies.
                Match list = m_regList.Match(typeName);
                if (list.Success)
                {
                    Type l_inner = LoadAsmdDeserialisationBinderclass.BindToTypeStatic(list.Groups[2].Value, list.Groups[1].Value);
                    return typeof(System.Collections.Generic.List<>).MakeGenericType(l_inner);
                }
                else if (typeName == "System.DelegateSerializationHolder")
                    return typeof(DelegateSerializationHolder);
                else if (typeName == "System.DelegateSerializationHolder+DelegateEntry")
                    return typeof(DelegateSerializationHolder.DelegateEntry);
                else if (typeName == "System.Reflection.MemberInfoSerializationHolder")
                    return typeof(MemberInfoSerializationHolder);
                else
                {
                    // Builds an assembly-qualified name; this Type.GetType overload returns null
                    // when the type cannot be found.
                    Type l_type = Type.GetType($"{typeName}, {assemblyName}");
                    // Only types that IstDatentyp accepts are returned; anything else, found or
                    // not, throws.
                    if (l_type == null || !IstDatentyp(l_type))
                        throw new SerializationException("Type " + typeName + " does not belong in an AEsmd file");
                    return l_type;
                }
            }
        }

        /// <summary>
        /// The types from outside the old program that its files hold: numbers, texts, time, colour,
        /// images and the EventHandler of its events.
        /// </summary>
        static bool IstDatentyp(Type type)
        {
            // Arrays and Nullable are unwrapped recursively, e.g. int?[] → int? → int, which is
            // primitive and so accepted.
            if (type.IsArray)
                return IstDatentyp(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return IstDatentyp(type.GetGenericArguments()[0]);
            // IsAssignableFrom also accepts types derived from Image, such as Bitmap; the other
            // checks need an exact type match.
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(System.Drawing.Color)
                || typeof(System.Drawing.Image).IsAssignableFrom(type) || type == typeof(EventHandler);
        }
        #endregion

    }
}
