/*
 * Walks an editor through the CLMTE wrapper. It registers the object creator, makes the editor,
 * takes its event provider from ComRuntime.Events, and then changes styles while a toolbar-update
 * handler prints the style state. Bold and underline print, but italic after the handler's removal
 * does not. Selection is made on the control that LastCreated holds, and once the provider is
 * disposed no change prints.
 */
namespace TEWrapper.Example
{
    using System;
    using TEWrapper.Stubs;

    public static class Program
    {
        public static void Main()
        {
            // Must run before new CLMTE(), or activation cannot reach ComRuntime.Create.
            ComRuntime.Register();
            CLMTE aEditor = new CLMTE();
            object aWindow = 1;
            aEditor.Init( ref aWindow, "Arial" );
            // Mono does not create the provider when a handler is added to a COM object's
            // event, so the stand-in runtime hands it out.
            _ILMTeEvents_Event aEvents = ComRuntime.Events( aEditor );
            _ILMTeEvents_EventUpdateTextToolBarEventHandler aHandler = () => PrintStyleState( "toolbar update:", aEditor );
            aEvents.EventUpdateTextToolBar += aHandler;
            aEditor.ToggleBold();
            aEditor.ToggleUnderline();
            aEvents.EventUpdateTextToolBar -= aHandler;
            Console.WriteLine( "handler removed, toggling italic" );
            aEditor.ToggleItalic();
            PrintStyleState( "style state:", aEditor );
            aEditor.SetLink( "https://example.org/" );
            Console.WriteLine( "link {0}", aEditor.GetLink() );
            Console.WriteLine( "text selected {0}", aEditor.IsTextSelect() );
            // Selection happens on the control itself, so the second IsTextSelect reports true.
            ComRuntime.LastCreated.SelectText();
            Console.WriteLine( "text selected {0}", aEditor.IsTextSelect() );
            aEvents.EventUpdateTextToolBar += aHandler;
            // This lambda was never added, so aHandler stays advised and the italic toggle below
            // still prints.
            aEvents.EventUpdateTextToolBar -= () => Console.WriteLine( "never added" );
            aEditor.ToggleItalic();
            ( (IDisposable)aEvents ).Dispose();
            Console.WriteLine( "provider disposed, toggling bold" );
            aEditor.ToggleBold();
            aEditor.Close();
        }

        private static void PrintStyleState( string aLabel, CLMTE aEditor )
        {
            bool aBold, aItalic, aUnderline;
            aEditor.GetStyleState( out aBold, out aItalic, out aUnderline );
            Console.WriteLine( "{0} bold {1}, italic {2}, underline {3}", aLabel, aBold, aItalic, aUnderline );
        }
    }
}
