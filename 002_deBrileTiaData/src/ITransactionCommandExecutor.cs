/*
 * A command executor with explicit Commit and Rollback, plus flags reporting its transaction
 * state.
 */
namespace de.BrileTia.Data {
    public interface ITransactionCommandExecutor : ICommandExecutor
    {
        bool ExecutedCommand { get; }
        bool HasFailed { get; set; }
        bool IsCommitted { get; }
        bool IsRolledBack { get; }
        void Commit();
        void Rollback();
    }
}
