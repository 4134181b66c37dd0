// Stand-in for the native text-editor control, which these machines lack. ComRuntime hands it
// out for `new CLMTE()`, so each call reaches it through Mono's COM marshalling.
namespace TEWrapper.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    // IConnectionPointContainer as a native control lays it out: it hands out its connection
    // point's own pointer, where a managed one would keep a wrapper, and a reference, of its own.
    [ComImport]
    [Guid( "B196B284-BAB4-101A-B69C-00AA00341D07" )]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface INativeConnectionPointContainer
    {
        void EnumConnectionPoints( out IntPtr ppEnum );
        void FindConnectionPoint( ref Guid riid, out IntPtr ppCP );
    }

    [ComVisible( true )]
    [ClassInterface( ClassInterfaceType.None )]
    public class TextEditorControl : ILMTE, INativeConnectionPointContainer
    {
        public readonly EventConnectionPoint m_ConnectionPoint = new EventConnectionPoint();
        private object m_Window;
        private string m_FontName;
        private bool m_bBold;
        private bool m_bItalic;
        private bool m_bUnderline;
        private string m_Link;
        private bool m_bTextSelected;

        public void Init( ref object pvar, string bstrfontname )
        {
            m_Window = pvar;
            m_FontName = bstrfontname;
        }

        public void Close()
        {
            m_Window = null;
        }

        // Each change of style or link tells the host to refresh its toolbar, as the native
        // control does.
        public void ToggleBold()
        {
            m_bBold = !m_bBold;
            m_ConnectionPoint.Notify();
        }

        public void ToggleItalic()
        {
            m_bItalic = !m_bItalic;
            m_ConnectionPoint.Notify();
        }

        public void ToggleUnderline()
        {
            m_bUnderline = !m_bUnderline;
            m_ConnectionPoint.Notify();
        }

        public void SetLink( string __MIDL__ILMTE0000 )
        {
            m_Link = __MIDL__ILMTE0000;
            m_ConnectionPoint.Notify();
        }

        public string GetLink()
        {
            return m_Link;
        }

        public bool IsTextSelect()
        {
            return m_bTextSelected;
        }

        // What the user's mouse would do on the real control.
        public void SelectText()
        {
            m_bTextSelected = true;
        }

        public void GetStyleState( out bool pBold, out bool pItalic, out bool pUnderline )
        {
            pBold = m_bBold;
            pItalic = m_bItalic;
            pUnderline = m_bUnderline;
        }

        public void FindConnectionPoint( ref Guid riid, out IntPtr ppCP )
        {
            if( riid != typeof( _ILMTeEvents ).GUID )
            {
                throw new COMException( null, unchecked( (int)0x80040200 ) );
            }
            Marshal.AddRef( m_ConnectionPoint.m_pThis );
            ppCP = m_ConnectionPoint.m_pThis;
        }

        public void EnumConnectionPoints( out IntPtr ppEnum )
        {
            throw new NotImplementedException();
        }
    }

    // The control's connection point for _ILMTeEvents, laid out as a native COM object, because
    // the provider releases it with Marshal.ReleaseComObject, which takes only a real one.
    public class EventConnectionPoint
    {
        private delegate int QueryInterfaceMethod( IntPtr aThis, ref Guid aIid, out IntPtr aObject );
        private delegate int CountMethod( IntPtr aThis );
        private delegate int AdviseMethod( IntPtr aThis, IntPtr aSink, out int aCookie );
        private delegate int UnadviseMethod( IntPtr aThis, int aCookie );
        private delegate int NotImplementedMethod( IntPtr aThis, IntPtr aResult );

        private static readonly Guid m_IID_IUnknown = new Guid( "00000000-0000-0000-C000-000000000046" );

        public readonly IntPtr m_pThis;
        public int m_nReferences;
        // The delegates stay referenced here while native code may call them.
        private readonly Delegate[] m_aMethods;
        private readonly Dictionary<int, _ILMTeEvents> m_aSinks = new Dictionary<int, _ILMTeEvents>();
        private int m_nLastCookie;

        public EventConnectionPoint()
        {
            // IUnknown, then IConnectionPoint: GetConnectionInterface, GetConnectionPointContainer,
            // Advise, Unadvise, EnumConnections.
            m_aMethods = new Delegate[]
            {
                new QueryInterfaceMethod( QueryInterface ),
                new CountMethod( AddRef ),
                new CountMethod( Release ),
                new NotImplementedMethod( NotImplemented ),
                new NotImplementedMethod( NotImplemented ),
                new AdviseMethod( Advise ),
                new UnadviseMethod( Unadvise ),
                new NotImplementedMethod( NotImplemented )
            };
            // The object's first word points at its vtable, which follows it.
            m_pThis = Marshal.AllocHGlobal( IntPtr.Size * ( m_aMethods.Length + 1 ) );
            Marshal.WriteIntPtr( m_pThis, m_pThis + IntPtr.Size );
            for( int aSlot = 0; aSlot < m_aMethods.Length; aSlot++ )
            {
                Marshal.WriteIntPtr( m_pThis, IntPtr.Size * ( aSlot + 1 ), Marshal.GetFunctionPointerForDelegate( m_aMethods[ aSlot ] ) );
            }
        }

        // Calls every sink still advised. A copy is walked, as a sink may unadvise meanwhile.
        public void Notify()
        {
            foreach( _ILMTeEvents aSink in new List<_ILMTeEvents>( m_aSinks.Values ) )
            {
                aSink.EventUpdateTextToolBar();
            }
        }

        private int QueryInterface( IntPtr aThis, ref Guid aIid, out IntPtr aObject )
        {
            if( aIid != m_IID_IUnknown && aIid != typeof( IConnectionPoint ).GUID )
            {
                aObject = IntPtr.Zero;
                return unchecked( (int)0x80004002 );
            }
            aObject = aThis;
            AddRef( aThis );
            return 0;
        }

        private int AddRef( IntPtr aThis )
        {
            return ++m_nReferences;
        }

        private int Release( IntPtr aThis )
        {
            return --m_nReferences;
        }

        private int Advise( IntPtr aThis, IntPtr aSink, out int aCookie )
        {
            aCookie = ++m_nLastCookie;
            m_aSinks.Add( aCookie, (_ILMTeEvents)Marshal.GetObjectForIUnknown( aSink ) );
            return 0;
        }

        private int Unadvise( IntPtr aThis, int aCookie )
        {
            return m_aSinks.Remove( aCookie ) ? 0 : unchecked( (int)0x80040200 );
        }

        private int NotImplemented( IntPtr aThis, IntPtr aResult )
        {
            return unchecked( (int)0x80004001 );
        }
    }
}
