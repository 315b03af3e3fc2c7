/*
 * A service provider whose services can be registered and unregistered by type.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface IServiceRegistry : IServiceProvider
    {
        void Register<T>(T service);

        bool Unregister<T>(T service);
    }
}
