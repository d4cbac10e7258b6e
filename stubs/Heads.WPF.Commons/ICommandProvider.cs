// Stand-in for the Heads.WPF.Commons command library, which no registry serves: a control that offers commands to its window.
using System.Collections.Generic;

namespace Heads.WPF.Commons
{
    public interface ICommandProvider
    {
        IEnumerable<IBaseCommand> Commands { get; }
    }
}
