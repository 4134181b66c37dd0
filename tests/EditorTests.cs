namespace TEWrapper.Tests
{
    using TEWrapper.Stubs;
    using Xunit;

    public class EditorTests
    {
        private readonly CLMTE m_Editor;

        public EditorTests()
        {
            ComRuntime.Register();
            m_Editor = new CLMTE();
        }

        [Fact]
        public void DrivesTheEditorThroughIlmte()
        {
            object aWindow = 7;
            m_Editor.Init( ref aWindow, "Arial" );
            m_Editor.ToggleBold();
            m_Editor.ToggleItalic();
            m_Editor.ToggleUnderline();
            m_Editor.ToggleItalic();
            bool aBold, aItalic, aUnderline;
            m_Editor.GetStyleState( out aBold, out aItalic, out aUnderline );
            Assert.Equal( new[] { true, false, true }, new[] { aBold, aItalic, aUnderline } );
            m_Editor.SetLink( "https://example.org/" );
            Assert.Equal( "https://example.org/", m_Editor.GetLink() );
            Assert.False( m_Editor.IsTextSelect() );
            ComRuntime.LastCreated.SelectText();
            Assert.True( m_Editor.IsTextSelect() );
            m_Editor.Close();
        }
    }
}
