namespace Calvitro.CommandStacking
{
    /// <summary>
    /// A change that can be done and taken back.
    /// </summary>
    public interface ICommand
    {
        string Name { get; }

        void Do();

        void Undo();
    }
}
