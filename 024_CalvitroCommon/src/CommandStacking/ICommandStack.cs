using System.Collections.Generic;

namespace Calvitro.CommandStacking
{
    public delegate void StatusChangedEventHandler(ICommandStack sender);

    public interface ICommandStack
    {
        event StatusChangedEventHandler StatusChanged;
        event StatusChangedEventHandler UndoPosibleChanged;
        event StatusChangedEventHandler RedoPosibleChanged;
        event StatusChangedEventHandler UndoNameChanged;
        event StatusChangedEventHandler RedoNameChanged;

        bool UndoPosible { get; }

        bool RedoPosible { get; }

        string UndoName { get; }

        string RedoName { get; }

        /// <summary>
        /// Records a command that has already been done; the redo list is cleared.
        /// </summary>
        void AddCommand(ICommand command);

        /// <summary>
        /// Does the command and records it; the redo list is cleared.
        /// </summary>
        void DoAndAddCommand(ICommand command);

        void Undo();

        void Redo();

        /// <summary>
        /// The commands that can be undone, oldest first.
        /// </summary>
        IEnumerable<ICommand> UndoCommands();
    }

    public interface ICommandStackProvider
    {
        ICommandStack GetCommandStack(object component);
    }

    public interface ICommandStackService
    {
        ICommandStack GetCommandStack();
    }

    public static class CommandStackService
    {
        public static ICommandStackService Create(ICommandStack commandStack)
        {
            return new CommandStackServiceFixed(commandStack);
        }

        private class CommandStackServiceFixed : ICommandStackService
        {
            private readonly ICommandStack m_commandStack;

            public CommandStackServiceFixed(ICommandStack commandStack)
            {
                m_commandStack = commandStack;
            }

            public ICommandStack GetCommandStack()
            {
                return m_commandStack;
            }
        }
    }
}
