using System.Transactions;

namespace Obverel.Foundation.Tests;

/// <summary>Stands for the database's work in the ambient transaction: records whether it was committed or rolled back.</summary>
internal sealed class RecordingResource : IEnlistmentNotification
{
    public string Outcome { get; private set; }

    public void Enlist() => Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);

    public void Prepare(PreparingEnlistment preparingEnlistment) => preparingEnlistment.Prepared();

    public void Commit(Enlistment enlistment) { Outcome = "commit"; enlistment.Done(); }

    public void Rollback(Enlistment enlistment) { Outcome = "rollback"; enlistment.Done(); }

    public void InDoubt(Enlistment enlistment) => enlistment.Done();
}
