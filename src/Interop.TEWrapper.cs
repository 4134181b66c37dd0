/*
 * Wraps a COM object that offers text style toggles, link get and set, a selection query, a
 * style-state read and one outgoing event. Managed handlers for EventUpdateTextToolBar go through
 * _ILMTeEvents_EventProvider. On the first add, the provider looks up the connection point for
 * _ILMTeEvents. It then creates one sink per handler, advises it and keeps the returned cookie.
 * Removing a handler unadvises its sink by cookie, and removing the last one releases the
 * connection point so the next add starts over. When the COM source fires the event, it calls the
 * sink, which invokes the stored delegate.
 */
namespace TEWrapper
{
    using System;
    using System.Security;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    // Allow subscription of events implemented in unmanaged code (e.g. some ActiveX controls)

    [ComVisible( false )]
    public delegate void _ILMTeEvents_EventUpdateTextToolBarEventHandler();

    /// <summary>
    /// Sink object handed to the COM source through Advise; the source fires the event by calling
    /// EventUpdateTextToolBar on it.
    /// </summary>
    [TypeLibType( TypeLibTypeFlags.FHidden )]
    [ClassInterface( ClassInterfaceType.None )]
    public sealed class _ILMTeEvents_SinkHelper : _ILMTeEvents
    {
        /// <summary>
        /// Cookie returned by Advise and later passed to Unadvise; it stays 0 until the sink is
        /// advised.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Set only after Advise returns, so an event fired in between finds null here and is
        /// skipped.
        /// </summary>
        public _ILMTeEvents_EventUpdateTextToolBarEventHandler m_EventUpdateTextToolBarDelegate;

        public void EventUpdateTextToolBar()
        {
            if( m_EventUpdateTextToolBarDelegate != null )
            {
                m_EventUpdateTextToolBarDelegate();
            }
        }

        /// <summary>
        /// Internal, so sinks are created only by the provider in this assembly.
        /// </summary>
        internal _ILMTeEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_EventUpdateTextToolBarDelegate = null;
        }
    }

    sealed internal partial class _ILMTeEvents_EventProvider : TEWrapper._ILMTeEvents_Event, IDisposable
    {

        // The connection point container we get from the object this instance is wrapping.
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        // The connection point and cookie, we get these from the connection point 
        // container when we bind to the event interface.
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        // The sink pointer associated with every connection point.
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Finds the connection point by the Guid of the _ILMTeEvents type and starts an empty sink
        /// list. It runs under the caller's lock whenever m_ConnectionPoint is null, which is the
        /// state both before the first add and after the last remove.
        /// </summary>
        private void Init()
        {
            Guid tmpRiid = typeof( _ILMTeEvents ).GUID;
            m_ConnectionPointContainer.FindConnectionPoint( ref tmpRiid, out m_ConnectionPoint );
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_EventUpdateTextToolBar( TEWrapper._ILMTeEvents_EventUpdateTextToolBarEventHandler handler )
        {
            lock( this )
            {
                // Lazy binding: the connection point is looked up on the first subscription, not
                // in the constructor.
                if( m_ConnectionPoint == null )
                    Init();

                // Create a new sink.
                _ILMTeEvents_SinkHelper aSink = new _ILMTeEvents_SinkHelper();

                // Advise the connection point containter of our sink interface.
                // Each handler gets its own sink and Advise call. The cookie is kept so that this
                // sink alone can be unadvised later.
                m_ConnectionPoint.Advise( aSink, out aSink.m_dwCookie );
                // Assigned after Advise. If Advise throws, the sink is never added to the list, so
                // the list holds only advised sinks.
                aSink.m_EventUpdateTextToolBarDelegate = handler;
                m_aEventSinkHelpers.Add( aSink );
            }
        }

        /// <summary>
        /// Does nothing if no handler was ever added, if all have been removed (list is null), or
        /// if no sink holds an equal delegate.
        /// </summary>
        public void remove_EventUpdateTextToolBar( TEWrapper._ILMTeEvents_EventUpdateTextToolBarEventHandler handler )
        {
            lock( this )
            {
                if( m_aEventSinkHelpers != null )
                {
                    // Find the sink helper associated with this delegate.
                    int aNumSinkHelpers = m_aEventSinkHelpers.Count;
                    // The loop bound is read once, and the loop breaks right after RemoveAt, so
                    // the shrinking list is never indexed past its end.
                    for( int aCurrSinkHelper = 0; aCurrSinkHelper < aNumSinkHelpers; aCurrSinkHelper++ )
                    {
                        _ILMTeEvents_SinkHelper aSinkHelper = (_ILMTeEvents_SinkHelper)m_aEventSinkHelpers[ aCurrSinkHelper ];
                        // Delegate equality compares target and method. If the same handler was
                        // added twice, it has two sinks and one remove drops only the first match.
                        if( aSinkHelper.m_EventUpdateTextToolBarDelegate != null &&
                            aSinkHelper.m_EventUpdateTextToolBarDelegate.Equals( handler ) )
                        {
                            // Remove the helper from the list.
                            m_aEventSinkHelpers.RemoveAt( aCurrSinkHelper );

                            // Unadvise the connection point and release our reference to it.
                            m_ConnectionPoint.Unadvise( aSinkHelper.m_dwCookie );

                            // If this is the last sink helper, then release the connection point.
                            if( aNumSinkHelpers == 1 )
                            {
                                // aNumSinkHelpers is the count before RemoveAt, so 1 means the
                                // list is now empty. For example, with two handlers, the first
                                // remove sees 2 and keeps the connection point, and the second
                                // sees 1 and releases it.
                                Marshal.ReleaseComObject( m_ConnectionPoint );
                                m_ConnectionPoint = null;
                                // Nulling both fields returns the provider to its state before
                                // Init, so a later add binds again.
                                m_aEventSinkHelpers = null;
                            }

                            // Break out of the loop.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the wrapped object does not implement
        /// IConnectionPointContainer. No connection point is looked up yet.
        /// </summary>
        public _ILMTeEvents_EventProvider( System.Object container )
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs Finalize now, then tells the GC not to call it again as a finalizer.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize( this );
        }
    }

    /// <summary>
    /// COM-imported class. Its extern InternalCall methods carry no managed body, and the runtime
    /// forwards each call to the COM object. ComSourceInterfaces names _ILMTeEvents as the event
    /// source in a double-null-terminated list.
    /// </summary>
    [TypeLibType( TypeLibTypeFlags.FCanCreate )]
    [Guid( "50E31051-32FD-498F-8FAC-2977C9F30E06" )]
    [ClassInterface( ClassInterfaceType.None )]
    [ComSourceInterfaces( "TEWrapper._ILMTeEvents\0\0" )]
    [ComImport]
    public class CLMTEClass : ILMTE, CLMTE, TEWrapper._ILMTeEvents_Event
    {
        /// <summary>
        /// Passes a VARIANT by reference and a font name marshaled as a BSTR.
        /// </summary>
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 1 )]
        public virtual extern void Init(
            [MarshalAs( UnmanagedType.Struct ), In] ref Object pvar,
            [MarshalAs( UnmanagedType.BStr ), In] string bstrfontname );
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 2 )]
        public virtual extern void Close();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 4 )]
        public virtual extern void ToggleBold();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 5 )]
        public virtual extern void ToggleItalic();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 6 )]
        public virtual extern void ToggleUnderline();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 7 )]
        public virtual extern void SetLink( [MarshalAs( UnmanagedType.BStr ), In] string __MIDL__ILMTE0000 );
        /// <summary>
        /// The BSTR result is marshaled back to a managed string.
        /// </summary>
        [MethodImpl( MethodImplOptions.InternalCall )]
        [return: MarshalAs( UnmanagedType.BStr )]
        [DispId( 8 )]
        public virtual extern string GetLink();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 9 )]
        public virtual extern bool IsTextSelect();
        /// <summary>
        /// Reports the current bold, italic and underline flags through three out parameters.
        /// </summary>
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 10 )]
        public virtual extern void GetStyleState(
            out bool pBold,
            out bool pItalic,
            out bool pUnderline );

        /// <summary>
        /// The add and remove for this event reach _ILMTeEvents_EventProvider through the
        /// ComEventInterface attribute on _ILMTeEvents_Event.
        /// </summary>
        public virtual extern event _ILMTeEvents_EventUpdateTextToolBarEventHandler EventUpdateTextToolBar;
    }

    /// <summary>
    /// Dual interface whose DispIds match those on CLMTEClass. For the vtable side, member order
    /// matters, so it follows the same order.
    /// </summary>
    [TypeLibType( TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual )]
    [Guid( "DB2A3A83-D5CE-4B74-B9E5-B9609248607A" )]
    [ComImport]
    public interface ILMTE
    {
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 1 )]
        void Init(
            [MarshalAs( UnmanagedType.Struct ), In] ref Object pvar,
            [MarshalAs( UnmanagedType.BStr ), In] string bstrfontname );
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 2 )]
        void Close();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 4 )]
        void ToggleBold();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 5 )]
        void ToggleItalic();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 6 )]
        void ToggleUnderline();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 7 )]
        void SetLink( [MarshalAs( UnmanagedType.BStr ), In] string __MIDL__ILMTE0000 );
        [MethodImpl( MethodImplOptions.InternalCall )]
        [return: MarshalAs( UnmanagedType.BStr )]
        [DispId( 8 )]
        string GetLink();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 9 )]
        bool IsTextSelect();
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 10 )]
        void GetStyleState(
            out bool pBold,
            out bool pItalic,
            out bool pUnderline );
    }

    /// <summary>
    /// The coclass interface: `new CLMTE()` creates a CLMTEClass. It carries the Guid of ILMTE.
    /// </summary>
    [Guid( "DB2A3A83-D5CE-4B74-B9E5-B9609248607A" )]
    [CoClass( typeof( CLMTEClass ) )]
    [ComImport]
    public interface CLMTE : ILMTE, _ILMTeEvents_Event
    {
    }

    // The runtime serves this event through the provider named here.
    [ComEventInterface( typeof( _ILMTeEvents ), typeof( _ILMTeEvents_EventProvider ) )]
    [TypeLibType( TypeLibTypeFlags.FHidden )]
    [ComVisible( false )]
    public interface _ILMTeEvents_Event
    {
        /// <summary>
        /// Subscribing here goes through the provider, which creates one advised sink per handler.
        /// </summary>
        event _ILMTeEvents_EventUpdateTextToolBarEventHandler EventUpdateTextToolBar;
    }

    /// <summary>
    /// Dispatch-only event interface, so the COM source reaches the sink by calling DispId 1
    /// through IDispatch.
    /// </summary>
    [TypeLibType( TypeLibTypeFlags.FDispatchable )]
    [Guid( "9CAF2F8B-6134-41C8-AA81-65457A03A1BE" )]
    [ComImport]
    [InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface _ILMTeEvents
    {
        /// <summary>
        /// Implemented by _ILMTeEvents_SinkHelper, which forwards the call to its stored delegate.
        /// </summary>
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 1 )]
        void EventUpdateTextToolBar();
    }

}
