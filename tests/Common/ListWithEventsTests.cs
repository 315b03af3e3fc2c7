/*
 * Checks which action and which items each AfterChanged event reports, and that a handler can look
 * items up in the sender after the change. xUnit creates a new instance of the class for each
 * test, so m_events starts empty every time.
 */
using System.Collections.Generic;
using System.Linq;
using Calvitro.Collections;
using Xunit;

namespace Calvitro.Tests.Common
{
    public class ListWithEventsTests
    {
        private readonly List<string> m_events = new List<string>();

        private ListWithEvents<string> CreateList()
        {
            var list = new ListWithEvents<string>();
            list.AfterChanged += (sender, items, action) =>
            {
                Assert.Same(list, sender);
                // Records action and items as "Action:a,b", so whole event sequences can be
                // compared.
                m_events.Add(action + ":" + string.Join(",", items));
            };
            return list;
        }

        [Fact]
        public void AddInsertRemoveAndClearReportTheChangedItems()
        {
            var list = CreateList();

            list.Add("a");
            list.AddRange(new[] { "b", "c" });
            list.Insert(1, "x");
            list.Remove("b");
            // After the removal of b the list is a, x, c; RemoveAt(0) reports a, and Clear reports
            // both remaining items in one Remove event.
            list.RemoveAt(0);
            list.Clear();

            Assert.Equal(new[] { "Add:a", "Add:b,c", "Insert:x", "Remove:b", "Remove:a", "Remove:x,c" }, m_events);
            Assert.Empty(list);
        }

        [Fact]
        public void IndexOfFindsTheItemThatTheHandlerSeesAtItsPosition()
        {
            var list = CreateList();
            list.AddRange(new[] { "a", "b", "c" });
            int found = -2;
            // This handler runs after the change and sees a, neu, b, c, so neu is found at 1; the
            // start value -2 shows whether the handler ran at all.
            list.AfterChanged += (sender, items, action) => found = sender.IndexOf(s => s == items.First());

            list.Insert(1, "neu");

            Assert.Equal(1, found);
            Assert.Equal(-1, ((IEnumerableWithEvents<string>)list).IndexOf(s => s == "fehlt"));
        }
    }
}
