/*
 * Ready-made ICommand types for the undo stack. One runs a pair of actions, one sets a value to a
 * new or an old value, and one groups commands. Factories build action commands that add, insert
 * or remove collection items. Each factory captures its arguments when it is called, so Do and
 * Undo act on the item, index or items given then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvitro.Collections;

namespace Calvitro.CommandStacking
{
    public class CommandAction : ICommand
    {
        private readonly Action m_do;
        private readonly Action m_undo;

        public CommandAction(string name, Action doAction, Action undoAction)
        {
            Name = name;
            m_do = doAction;
            m_undo = undoAction;
        }

        public string Name { get; }

        public void Do()
        {
            m_do();
        }

        public void Undo()
        {
            m_undo();
        }
    }

    public class CommandSetValue<T> : ICommand
    {
        /// <summary>
        /// The caller supplies both values. The command never reads the current value itself.
        /// </summary>
        private readonly T m_newValue;
        private readonly T m_oldValue;
        private readonly Action<T> m_set;

        public CommandSetValue(string name, T newValue, T oldValue, Action<T> set)
        {
            Name = name;
            m_newValue = newValue;
            m_oldValue = oldValue;
            m_set = set;
        }

        public string Name { get; }

        public void Do()
        {
            m_set(m_newValue);
        }

        public void Undo()
        {
            m_set(m_oldValue);
        }
    }

    /// <summary>
    /// Several commands as one step: done in order, undone in reverse order.
    /// </summary>
    public class CommandMulti : ICommand
    {
        private readonly List<ICommand> m_commands;

        public CommandMulti(string name, List<ICommand> commands)
        {
            Name = name;
            // The list is copied, so later changes to the caller's list do not alter the group.
            m_commands = new List<ICommand>(commands);
        }

        public string Name { get; }

        public void Do()
        {
            foreach (ICommand command in m_commands)
            {
                command.Do();
            }
        }

        public void Undo()
        {
            // Each command is undone on the state it left behind. For A then B, Undo takes back B
            // first and then A.
            for (int i = m_commands.Count - 1; i >= 0; i--)
            {
                m_commands[i].Undo();
            }
        }
    }

    public static class CommandCollectionAdd
    {
        public static ICommand Create<T>(string name, ICollection<T> collection, T item)
        {
            // Undo uses Remove, so for a List<T> it takes out the first item equal to the added
            // one, wherever that item is.
            return new CommandAction(name, () => collection.Add(item), () => collection.Remove(item));
        }
    }

    public static class CommandCollectionInsert
    {
        public static ICommand Create<T>(string name, IList<T> list, T item, int index)
        {
            // Undo removes at the same index, which holds the inserted item only if the list was
            // not changed in between.
            return new CommandAction(name, () => list.Insert(index, item), () => list.RemoveAt(index));
        }
    }

    public static class CommandCollectionRemoveRange
    {
        /// <summary>
        /// Removes the items at their indices; undo puts each back at its index.
        /// </summary>
        public static ICommand Create<T>(string name, IList<T> list, List<ItemIndex<T>> items)
        {
            // The items are sorted by index. The indices refer to positions before any removal.
            var ordered = items.OrderBy(i => i.Index).ToList();
            return new CommandAction(
                name,
                () =>
                {
                    // Removing from the highest index down keeps the lower indices valid. With
                    // indices 1 and 3 in [a,b,c,d,e], removing 3 and then 1 takes out d and b,
                    // leaving [a,c,e]. Removing 1 first would shift d to position 2.
                    for (int i = ordered.Count - 1; i >= 0; i--)
                    {
                        list.RemoveAt(ordered[i].Index);
                    }
                },
                () =>
                {
                    // Inserting the lowest index first rebuilds the old positions. Putting b back
                    // at 1 gives [a,b,c,e], and then d at 3 gives [a,b,c,d,e].
                    foreach (ItemIndex<T> item in ordered)
                    {
                        list.Insert(item.Index, item.Item);
                    }
                });
        }
    }

    public static class CommandCollectionRemoveRangeWithoutIndices
    {
        public static ICommand Create<T>(string name, ICollection<T> collection, List<T> items)
        {
            // The items are copied, so later changes to the caller's list do not change what is
            // removed or restored.
            var copy = new List<T>(items);
            return new CommandAction(
                name,
                () =>
                {
                    foreach (T item in copy)
                    {
                        collection.Remove(item);
                    }
                },
                () =>
                {
                    // Undo puts the items back with Add, so in a list they end up at the end
                    // instead of at their old positions.
                    foreach (T item in copy)
                    {
                        collection.Add(item);
                    }
                });
        }
    }
}
