// Stand-in for the parts of Windows' COM runtime that these machines lack: class activation
// (with ole32.c) and the creation of a COM object's event provider.
namespace TEWrapper.Stubs
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    public static class ComRuntime
    {
        private delegate int Creator( ref Guid aClsid, ref Guid aIid, out IntPtr aObject );

        // Kept here so that the delegate lives while native code holds its pointer.
        private static Creator m_Creator;

        // The control that the last `new CLMTE()` made, where a caller selects text as a user would.
        public static TextEditorControl LastCreated { get; private set; }

        [DllImport( "ole32" )]
        private static extern void RegisterCreator( Creator aCreator );

        // Loading libole32 here, before any `new CLMTE()`, lets Mono's own look-up of ole32.dll
        // find it.
        public static void Register()
        {
            m_Creator = Create;
            RegisterCreator( m_Creator );
        }

        private static int Create( ref Guid aClsid, ref Guid aIid, out IntPtr aObject )
        {
            aObject = IntPtr.Zero;
            if( aClsid != typeof( CLMTEClass ).GUID )
            {
                return unchecked( (int)0x80040154 );
            }
            LastCreated = new TextEditorControl();
            IntPtr aUnknown = Marshal.GetIUnknownForObject( LastCreated );
            int aResult = Marshal.QueryInterface( aUnknown, ref aIid, out aObject );
            Marshal.Release( aUnknown );
            return aResult;
        }

        // The Windows runtime creates the provider named by [ComEventInterface] when a handler
        // is added to a COM object's event; Mono does not, so callers get it here.
        public static _ILMTeEvents_Event Events( object aComObject )
        {
            ComEventInterfaceAttribute aAttribute = typeof( _ILMTeEvents_Event ).GetCustomAttribute<ComEventInterfaceAttribute>();
            return (_ILMTeEvents_Event)Activator.CreateInstance( aAttribute.EventProvider, aComObject );
        }
    }
}
