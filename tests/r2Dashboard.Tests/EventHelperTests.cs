/*
 * Checks EventHelper. A handler registered by event name on a NumericUpDown runs on each value
 * change until UnRegisterAllEvents is called with the handler's owner. A name the control lacks
 * throws ArgumentException.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.Lib.util;
using Xunit;

namespace r2Dashboard.Tests
{
    public class EventHelperTests
    {
        private int mTicks;

        private void OnValueChanged(object sender, EventArgs e)
        {
            // xUnit creates a new instance of the class for each test, so the count starts at zero
            // in every test.
            mTicks++;
        }

        [Fact]
        public void RegisteredHandlerFiresUntilUnregistered()
        {
            NumericUpDown source = new NumericUpDown();
            EventHelper.RegisterEvent(source, "ValueChanged", new EventHandler(OnValueChanged));
            source.Value = 5;
            Assert.Equal(1, mTicks);

            // Unregistering goes through the handler's target, this test object, not the source.
            // The count staying at 1 shows the handler was removed.
            EventHelper.UnRegisterAllEvents(this);
            source.Value = 6;
            Assert.Equal(1, mTicks);
        }

        [Fact]
        public void UnknownEventNameThrows()
        {
            Assert.Throws<ArgumentException>(() => EventHelper.RegisterEvent(new Timer(), "NoSuchEvent", new EventHandler(OnValueChanged)));
        }
    }
}
