/*
 * Done commands sit in m_undo and undone ones in m_redo, with the newest at the end of each list.
 * Undo calls the last command's Undo and then moves it to redo. Redo calls Do and moves it back.
 * Adding a command clears redo. Each list change goes through Change, which compares the four
 * status values before and after and raises the matching events, then StatusChanged.
 */
using System.Collections.Generic;

namespace Calvitro.CommandStacking
{
    /// <summary>
    /// Undo/redo stack. A new command clears the redo list.
    /// </summary>
    public class CommandStack : ICommandStack
    {
        private readonly List<ICommand> m_undo = new List<ICommand>();
        private readonly List<ICommand> m_redo = new List<ICommand>();

        public event StatusChangedEventHandler StatusChanged;
        public event StatusChangedEventHandler UndoPosibleChanged;
        public event StatusChangedEventHandler RedoPosibleChanged;
        public event StatusChangedEventHandler UndoNameChanged;
        public event StatusChangedEventHandler RedoNameChanged;

        public bool UndoPosible
        {
            get { return m_undo.Count > 0; }
        }

        public bool RedoPosible
        {
            get { return m_redo.Count > 0; }
        }

        public string UndoName
        {
            // This is the name of the command that Undo would take back, or empty when there is
            // none.
            get { return m_undo.Count > 0 ? m_undo[m_undo.Count - 1].Name : string.Empty; }
        }

        public string RedoName
        {
            get { return m_redo.Count > 0 ? m_redo[m_redo.Count - 1].Name : string.Empty; }
        }

        public void AddCommand(ICommand command)
        {
            Change(() =>
            {
                m_undo.Add(command);
                // Clearing redo stops Redo from replaying undone commands on top of the new
                // change.
                m_redo.Clear();
            });
        }

        public void DoAndAddCommand(ICommand command)
        {
            // Do runs before the command is recorded, so if Do throws, the stack stays unchanged
            // and raises no events.
            command.Do();
            AddCommand(command);
        }

        public void Undo()
        {
            if (m_undo.Count == 0)
            {
                return;
            }
            ICommand command = m_undo[m_undo.Count - 1];
            // The command is undone before the lists change. If Undo throws, both lists stay as
            // they were and no event is raised.
            command.Undo();
            Change(() =>
            {
                m_undo.RemoveAt(m_undo.Count - 1);
                m_redo.Add(command);
            });
        }

        public void Redo()
        {
            if (m_redo.Count == 0)
            {
                return;
            }
            ICommand command = m_redo[m_redo.Count - 1];
            // Like Undo, Do runs first. If it throws, the command stays on the redo list.
            command.Do();
            Change(() =>
            {
                m_redo.RemoveAt(m_redo.Count - 1);
                m_undo.Add(command);
            });
        }

        public IEnumerable<ICommand> UndoCommands()
        {
            // Returns a copy, oldest first, so callers cannot change the stack through it.
            return m_undo.ToArray();
        }

        private void Change(System.Action change)
        {
            // Snapshot taken before the change. For example, undoing the only command "A" changes
            // UndoPosible from true to false, RedoPosible from false to true, UndoName from A to
            // empty and RedoName from empty to A, so all four events fire.
            bool undoPosible = UndoPosible;
            bool redoPosible = RedoPosible;
            string undoName = UndoName;
            string redoName = RedoName;
            change();
            if (undoPosible != UndoPosible)
            {
                UndoPosibleChanged?.Invoke(this);
            }
            if (redoPosible != RedoPosible)
            {
                RedoPosibleChanged?.Invoke(this);
            }
            if (undoName != UndoName)
            {
                UndoNameChanged?.Invoke(this);
            }
            if (redoName != RedoName)
            {
                RedoNameChanged?.Invoke(this);
            }
            // StatusChanged fires after every change, even when nothing else differs. For example,
            // adding a second command with the same name as the first, while redo is empty, raises
            // only StatusChanged.
            StatusChanged?.Invoke(this);
        }
    }

    /// <summary>
    /// A stack that does each command and keeps none, for places without undo.
    /// </summary>
    public class CommandStackDummy : ICommandStack
    {
        /// <summary>
        /// Handlers are dropped, since this stack's status never changes.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged { add { } remove { } }
        public event StatusChangedEventHandler UndoPosibleChanged { add { } remove { } }
        public event StatusChangedEventHandler RedoPosibleChanged { add { } remove { } }
        public event StatusChangedEventHandler UndoNameChanged { add { } remove { } }
        public event StatusChangedEventHandler RedoNameChanged { add { } remove { } }

        public bool UndoPosible
        {
            get { return false; }
        }

        public bool RedoPosible
        {
            get { return false; }
        }

        public string UndoName
        {
            get { return string.Empty; }
        }

        public string RedoName
        {
            get { return string.Empty; }
        }

        public void AddCommand(ICommand command)
        {
        }

        /// <summary>
        /// The command runs, but nothing is kept, so it can never be undone.
        /// </summary>
        public void DoAndAddCommand(ICommand command)
        {
            command.Do();
        }

        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public IEnumerable<ICommand> UndoCommands()
        {
            return new ICommand[0];
        }
    }
}
