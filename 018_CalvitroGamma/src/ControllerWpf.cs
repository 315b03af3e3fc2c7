namespace Calvitro.Gamma
{
    /// <summary>
    /// The controller that the program's start creates (App.OnStartup): it declares IApplicationWpf,
    /// whose members name WPF types, and answers through the Controller's own members. The plain
    /// Controller stays free of it, so that it loads where WPF is missing (the Mono tests).
    /// </summary>
    internal class ControllerWpf : Controller, IApplicationWpf
    {
    }
}
