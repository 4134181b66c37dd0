namespace TEWrapper
{
    using System;
    using System.Runtime.InteropServices;

    sealed internal partial class _ILMTeEvents_EventProvider
    {
        // C# will not let add_ and remove_ methods implement the event (CS0470), so its
        // accessors call them.
        event _ILMTeEvents_EventUpdateTextToolBarEventHandler _ILMTeEvents_Event.EventUpdateTextToolBar
        {
            add
            {
                add_EventUpdateTextToolBar( value );
            }
            remove
            {
                remove_EventUpdateTextToolBar( value );
            }
        }

        // Dispose calls this by name, which C# forbids for a destructor (CS0245). It unadvises
        // every sink still in the list and releases the connection point.
        public void Finalize()
        {
            lock( this )
            {
                if( m_ConnectionPoint != null )
                {
                    foreach( _ILMTeEvents_SinkHelper aSinkHelper in m_aEventSinkHelpers )
                    {
                        m_ConnectionPoint.Unadvise( aSinkHelper.m_dwCookie );
                    }
                    Marshal.ReleaseComObject( m_ConnectionPoint );
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
        }
    }
}
