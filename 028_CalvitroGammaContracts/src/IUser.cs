namespace Calvitro.Gamma
{
    public interface IUser
    {
        string LoginName { get; }
    }
}
