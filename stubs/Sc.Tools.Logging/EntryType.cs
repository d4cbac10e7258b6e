// Stand-in for Starcounter's Sc.Tools.Logging, which no registry serves: the entry types of a log entry.
namespace Sc.Tools.Logging
{
    public enum EntryType
    {
        Debug,
        SuccessAudit,
        FailureAudit,
        Notice,
        Warning,
        Error,
        Critical
    }
}
