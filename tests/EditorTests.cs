/*
 * Checks the CLMTE wrapper against the control that ComRuntime creates: ILMTE calls reach its
 * state, a toolbar handler runs once per style or link change until removed, and removal and
 * Dispose follow their rules. xUnit builds a new instance of the class for every test, so each
 * test gets a fresh editor, provider and counter. m_nUpdates counts handler calls, and Held reads
 * the connection point's reference count.
 */
namespace TEWrapper.Tests
{
    using System;
    using TEWrapper.Stubs;
    using Xunit;

    public class EditorTests
    {
        private readonly CLMTE m_Editor;
        private readonly _ILMTeEvents_Event m_Events;
        private int m_nUpdates;

        /// <summary>
        /// Register runs for each test, and LastCreated then names the control made by this
        /// constructor's new CLMTE().
        /// </summary>
        public EditorTests()
        {
            ComRuntime.Register();
            m_Editor = new CLMTE();
            m_Events = ComRuntime.Events( m_Editor );
        }

        private void OnUpdate()
        {
            m_nUpdates++;
        }

        // The connection point's references that the provider still holds.
        private static int Held()
        {
            // The count rises on each AddRef and QueryInterface and falls on each Release, so 0
            // means every reference handed out has been released.
            return ComRuntime.LastCreated.m_ConnectionPoint.m_nReferences;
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
            // Bold was toggled once, italic twice and underline once, which gives true, false,
            // true.
            Assert.Equal( new[] { true, false, true }, new[] { aBold, aItalic, aUnderline } );
            m_Editor.SetLink( "https://example.org/" );
            Assert.Equal( "https://example.org/", m_Editor.GetLink() );
            Assert.False( m_Editor.IsTextSelect() );
            ComRuntime.LastCreated.SelectText();
            Assert.True( m_Editor.IsTextSelect() );
            m_Editor.Close();
        }

        [Fact]
        public void HandlerIsCalledOnUpdatesUntilRemoved()
        {
            m_Events.EventUpdateTextToolBar += OnUpdate;
            m_Editor.ToggleBold();
            m_Editor.SetLink( "https://example.org/" );
            m_Events.EventUpdateTextToolBar -= OnUpdate;
            m_Editor.ToggleBold();
            // Counted for ToggleBold and SetLink; the third toggle comes after the removal.
            Assert.Equal( 2, m_nUpdates );
        }

        [Fact]
        public void DisposeUnadvisesEveryHandlerAndReleasesTheConnectionPoint()
        {
            m_Events.EventUpdateTextToolBar += OnUpdate;
            // Adds 10, so a call of either handler would show in the count.
            m_Events.EventUpdateTextToolBar += () => m_nUpdates += 10;
            ( (IDisposable)m_Events ).Dispose();
            m_Editor.ToggleItalic();
            Assert.Equal( 0, m_nUpdates );
            Assert.Equal( 0, Held() );
        }

        [Fact]
        public void RemovalRules()
        {
            // Removing before any add, or removing a handler never added, does nothing.
            m_Events.EventUpdateTextToolBar -= OnUpdate;
            m_Events.EventUpdateTextToolBar += OnUpdate;
            m_Events.EventUpdateTextToolBar -= () => { };
            m_Editor.ToggleBold();
            Assert.Equal( 1, m_nUpdates );

            // The last removal releases the connection point; the next add binds it again.
            m_Events.EventUpdateTextToolBar -= OnUpdate;
            Assert.Equal( 0, Held() );
            m_Events.EventUpdateTextToolBar += OnUpdate;
            m_Editor.ToggleBold();
            Assert.Equal( 2, m_nUpdates );

            // A handler added twice is called twice per update and needs two removals.
            m_Events.EventUpdateTextToolBar += OnUpdate;
            m_Editor.ToggleBold();
            // Two subscriptions of OnUpdate add 2 to the earlier 2.
            Assert.Equal( 4, m_nUpdates );
            m_Events.EventUpdateTextToolBar -= OnUpdate;
            m_Editor.ToggleBold();
            // One removal leaves one subscription, so 4 + 1 = 5.
            Assert.Equal( 5, m_nUpdates );
            m_Events.EventUpdateTextToolBar -= OnUpdate;
            m_Editor.ToggleBold();
            Assert.Equal( 5, m_nUpdates );
        }
    }
}
