// Stand-in for the Heads.WPF.Commons command library, which no registry serves: the key of a command, as a binding
// that a window adds to its InputBindings.
using System.Windows.Input;

namespace Heads.WPF.Commons
{
    public class HotkeyHelper : KeyBinding
    {
        public HotkeyHelper(ICommand command, Key key)
            : base(command, key, ModifierKeys.None)
        {
        }
    }
}
