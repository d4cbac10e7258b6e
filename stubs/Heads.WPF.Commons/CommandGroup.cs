// Stand-in for the Heads.WPF.Commons command library, which no registry serves: the group a command belongs to.
namespace Heads.WPF.Commons
{
    public class CommandGroup
    {
    }
}
