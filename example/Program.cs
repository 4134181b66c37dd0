namespace TEWrapper.Example
{
    using System;
    using TEWrapper.Stubs;

    public static class Program
    {
        public static void Main()
        {
            ComRuntime.Register();
            CLMTE aEditor = new CLMTE();
            object aWindow = 1;
            aEditor.Init( ref aWindow, "Arial" );
            aEditor.ToggleBold();
            aEditor.ToggleUnderline();
            bool aBold, aItalic, aUnderline;
            aEditor.GetStyleState( out aBold, out aItalic, out aUnderline );
            Console.WriteLine( "bold {0}, italic {1}, underline {2}", aBold, aItalic, aUnderline );
            aEditor.SetLink( "https://example.org/" );
            Console.WriteLine( "link {0}", aEditor.GetLink() );
            Console.WriteLine( "text selected {0}", aEditor.IsTextSelect() );
            ComRuntime.LastCreated.SelectText();
            Console.WriteLine( "text selected {0}", aEditor.IsTextSelect() );
            aEditor.Close();
        }
    }
}
