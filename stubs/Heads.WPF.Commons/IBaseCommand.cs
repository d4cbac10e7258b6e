// Stand-in for the Heads.WPF.Commons command library, which no registry serves: what a window needs to show a
// command as a button and to bind its key.
using System.Windows;
using System.Windows.Input;

namespace Heads.WPF.Commons
{
    public interface IBaseCommand : ICommand
    {
        string Header { get; }
        Visibility Visibility { get; }
        HotkeyHelper HotkeyInfo { get; }
    }
}
