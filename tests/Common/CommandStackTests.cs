/*
 * Exercises the undo stack with single value changes, grouped commands, a new command that drops
 * the redo history, and the undo of a range removal from a list. DoAndAddCommand runs a command
 * and records it, while AddCommand only records it, which the third test relies on.
 */
using System.Collections.Generic;
using Calvitro.CommandStacking;
using Xunit;

namespace Calvitro.Tests.Common
{
    public class CommandStackTests
    {
        [Fact]
        public void ValueChangeIsUndoneAndRedone()
        {
            var stack = new CommandStack();
            int value = 1;
            var raised = new List<string>();
            // The handlers log each flag change; the expected list below has an event only when a
            // flag flips, so DoAndAddCommand raises no redo event while redo stays false.
            stack.UndoPosibleChanged += s => raised.Add("undo " + s.UndoPosible);
            stack.RedoPosibleChanged += s => raised.Add("redo " + s.RedoPosible);

            // The arguments are name, new value, old value and setter; Undo calls the setter with
            // the old value 1.
            stack.DoAndAddCommand(new CommandSetValue<int>("Wert", 5, value, v => value = v));
            Assert.Equal(5, value);
            Assert.Equal("Wert", stack.UndoName);

            stack.Undo();
            Assert.Equal(1, value);
            Assert.False(stack.UndoPosible);
            Assert.Equal("Wert", stack.RedoName);

            stack.Redo();
            Assert.Equal(5, value);
            Assert.False(stack.RedoPosible);
            Assert.Equal(new[] { "undo True", "undo False", "redo True", "undo True", "redo False" }, raised);
        }

        [Fact]
        public void MultiCommandUndoesInReverseOrderAndRedoesInOrder()
        {
            var stack = new CommandStack();
            var log = new List<string>();
            var text = "";
            var commands = new List<ICommand>
            {
                new CommandAction("a", () => { text += "a"; log.Add("do a"); }, () => { text = text.Substring(0, text.Length - 1); log.Add("undo a"); }),
                new CommandAction("b", () => { text += "b"; log.Add("do b"); }, () => { text = text.Substring(0, text.Length - 1); log.Add("undo b"); })
            };

            // The parts run in list order; undo takes them back in reverse, so b is removed before
            // a.
            stack.DoAndAddCommand(new CommandMulti("ab", commands));
            stack.Undo();
            Assert.Equal("", text);
            stack.Redo();

            Assert.Equal("ab", text);
            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "do a", "do b" }, log);
        }

        [Fact]
        public void NewCommandClearsRedo()
        {
            var stack = new CommandStack();
            int value = 0;
            stack.DoAndAddCommand(new CommandSetValue<int>("eins", 1, 0, v => value = v));
            stack.DoAndAddCommand(new CommandSetValue<int>("zwei", 2, 1, v => value = v));
            stack.Undo();
            Assert.True(stack.RedoPosible);

            // AddCommand records "drei" without calling its setter, so value stays 1, and the
            // undone "zwei" can no longer be redone.
            stack.AddCommand(new CommandSetValue<int>("drei", 3, 1, v => value = v));

            Assert.False(stack.RedoPosible);
            // There is nothing to redo, so value stays 1; the Undo after it reverts "drei" to its
            // old value 1 and leaves "eins" on top.
            stack.Redo();
            Assert.Equal(1, value);
            stack.Undo();
            Assert.Equal(1, value);
            Assert.Equal("eins", stack.UndoName);
        }

        [Fact]
        public void RemoveRangeIsUndoneAtTheOldPositions()
        {
            var stack = new CommandStack();
            var list = new List<string> { "a", "b", "c", "d" };
            // The indices are positions in the original list, given highest first.
            var remove = new List<Calvitro.Collections.ItemIndex<string>>
            {
                new Calvitro.Collections.ItemIndex<string>("d", 3),
                new Calvitro.Collections.ItemIndex<string>("b", 1)
            };

            stack.DoAndAddCommand(CommandCollectionRemoveRange.Create("weg", list, remove));
            Assert.Equal(new[] { "a", "c" }, list);

            stack.Undo();
            // Undo puts b back at index 1 and d at index 3.
            Assert.Equal(new[] { "a", "b", "c", "d" }, list);
        }
    }
}
